using System;
using System.Windows.Input;

namespace Lorvirix.Manufacture.Business
{
    /// <summary>A command that runs the given action.</summary>
    public sealed class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;

        public RelayCommand(Action<object> execute) => _execute = execute;

        /// <summary>
        /// CanExecute is always true, so handlers are dropped and the event never fires.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute(parameter);
    }
}
