/*
 * Bindable progress state for the wait window. Each setter ignores an unchanged value and
 * otherwise raises PropertyChanged, so bound controls refresh only on real changes. Cancel is set
 * by the window's break button and reset when the window thread ends.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Worm.Core;

namespace Worm.Ui.Wpf.Forms
{
    internal sealed class Progress : IProgress, INotifyPropertyChanged
    {
        private int? _total;
        public int? Total
        {
            get => _total;
            set
            {
                if (value == _total) 
                    return;
                _total = value;
                OnPropertyChanged();
                // IsTotalSet is computed from Total, so it is announced too; Total going from null
                // to 10 flips it to true.
                OnPropertyChanged(nameof(IsTotalSet));
            }
        }
        private int _position;
        public int Position
        {
            get => _position;
            set
            {
                if ( value == _position )
                    return;
                _position = value;
                OnPropertyChanged();
            }
        }

        private string _info;
        public string Info
        {
            // A null message falls back to a generic in-progress text.
            get => _info?? "Wykonywanie długotrwałej operacji...";
            set
            {
                if ( value == _info )
                    return;
                _info = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A lifted comparison with null yields false, so a null, zero or negative Total reports no
        /// total.
        /// </summary>
        public bool IsTotalSet => Total > 0;

        private bool _cancel;
        public bool Cancel
        {
            get => _cancel;
            set
            {
                if (value == _cancel) 
                    return;
                _cancel = value;
                // Runs on every change of Cancel, so Info shows the stopping text until it is next
                // assigned.
                Info = "Przerywanie operacji...";
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
