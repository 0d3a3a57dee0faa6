/*
 * Pairs a timeline Resource with a checkbox state for list binding. IsSelected raises
 * PropertyChanged only on a real change, so a bulk select-all notifies only the rows whose state
 * flips.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Lorvirix.Manufacture.Schedule.Planer;
using Worm.Core;

namespace Lorvirix.Manufacture.Schedule.Forms
{
    public sealed class SelectableResource : INotifyPropertyChanged
    {
        /// <summary>
        /// This is a plain field that raises no notification. It must be set before anything reads
        /// ResourceName, which dereferences it.
        /// </summary>
        public Resource Resource;
        private bool isSelected;

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (value == isSelected) return;
                isSelected = value;
                OnPropertyChanged();
            }
        }

        public string ResourceName => Resource.Text;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
