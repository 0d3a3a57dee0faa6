// Stand-in for DevExpress Mvvm (commercial, not served): only the members this project uses.
using System;
using System.Windows.Input;

namespace DevExpress.Mvvm
{
	public class DelegateCommand<T> : ICommand
	{
		readonly Action<T> _execute;
		public DelegateCommand(Action<T> execute) { _execute = execute; }
		public event EventHandler CanExecuteChanged { add { } remove { } }
		public bool CanExecute(object parameter) => true;
		public void Execute(object parameter) => _execute((T)parameter);
	}

	public class EnumMemberInfo
	{
		public EnumMemberInfo(object id, string name) { Id = id; Name = name; }
		public object Id { get; }
		public string Name { get; }
		public override string ToString() => Name;
	}
}
