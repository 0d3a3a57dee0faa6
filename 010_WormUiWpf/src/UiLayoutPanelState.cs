/*
 * Stores a panel's closed flag and its width and height as invariant-culture text, for example
 * "False;250;400". On restore a size is applied only when the stored value is positive and the
 * panel's current length is absolute. IsRestoredFromSettings becomes true only after all three
 * parts parse, so UiLayoutPanel.RestoreState closes a panel only on a complete record.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Worm.Ui.Wpf
{
    /// <summary>
    /// Keeps a tool panel of the main window as "closed;width;height" under
    /// "LayoutPanelState.&lt;name&gt;".
    /// </summary>
    public class UiLayoutPanelState : UiState
    {
        public UiLayoutPanelState(UiLayoutPanel panel)
        {
            StatedObject = panel;
            Key = "LayoutPanelState." + panel.Name;
        }

        public bool IsClosed { get; set; }

        private UiLayoutPanel Panel => (UiLayoutPanel)StatedObject;

        protected override string SeializeValues() =>
            string.Join(";", IsClosed, Panel.ItemWidth.Value.ToString(CultureInfo.InvariantCulture), Panel.ItemHeight.Value.ToString(CultureInfo.InvariantCulture));

        protected override void DeserializeValues(string value)
        {
            // Cleared first, so a missing or short record never counts as restored.
            IsRestoredFromSettings = false;
            var values = value?.Split(';');
            if (values == null || values.Length < 3)
                return;
            // A malformed part stops the restore; IsClosed may already be set by then, but
            // IsRestoredFromSettings stays false.
            try
            {
                IsClosed = bool.Parse(values[0]);
                var width = double.Parse(values[1], CultureInfo.InvariantCulture);
                var height = double.Parse(values[2], CultureInfo.InvariantCulture);
                if (width > 0 && Panel.ItemWidth.IsAbsolute)
                    Panel.ItemWidth = new GridLength(width);
                if (height > 0 && Panel.ItemHeight.IsAbsolute)
                    Panel.ItemHeight = new GridLength(height);
                IsRestoredFromSettings = true;
            }
            catch (FormatException)
            {
            }
        }
    }
}
