/*
 * Carries the mask before and after a change in a MaskControl.
 */
using System;

namespace Worm.Ui.Wpf.Controls
{
    /// <summary>The display mask chosen in a MaskControl.</summary>
    public class MaskChangedEventArgs : EventArgs
    {
        /// <summary>
        /// MaskControl passes null for a value that is not a string.
        /// </summary>
        public MaskChangedEventArgs(string oldValue, string newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string OldValue { get; }
        public string NewValue { get; }
    }
}
