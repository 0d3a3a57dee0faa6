// Stand-in for DevExpress Printing preview (commercial, not served): only the members this project uses.
// The commands page and zoom through the preview's own state.
using System;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.DocumentViewer;

namespace DevExpress.Xpf.Printing
{
	public class DocumentPreviewControl : Control
	{
		sealed class Command : ICommand
		{
			readonly Action<object> _run;
			public Command(Action<object> run) { _run = run; }
			public event EventHandler CanExecuteChanged { add { } remove { } }
			public bool CanExecute(object parameter) => true;
			public void Execute(object parameter) => _run(parameter);
		}

		int _page = 1;

		public DocumentPreviewControl()
		{
			FirstPageCommand = new Command(_ => CurrentPageNumber = 1);
			LastPageCommand = new Command(_ => CurrentPageNumber = PageCount);
			NextPageCommand = new Command(_ => CurrentPageNumber = Math.Min(PageCount, CurrentPageNumber + 1));
			PreviousPageCommand = new Command(_ => CurrentPageNumber = Math.Max(1, CurrentPageNumber - 1));
			ZoomInCommand = new Command(_ => ZoomFactor = Math.Min(5, ZoomFactor * 1.25));
			ZoomOutCommand = new Command(_ => ZoomFactor = Math.Max(0.1, ZoomFactor / 1.25));
			// Print, PrintDirect, PageSetup, Scale, Export and Send all throw
			// NotSupportedException when run, even though CanExecute reports true; in DevExpress
			// they act on the document.
			var noEngine = new Command(_ => throw new NotSupportedException("The DevExpress document engine is not served here."));
			PrintCommand = PrintDirectCommand = PageSetupCommand = ScaleCommand = ExportCommand = SendCommand = noEngine;
		}

		public object DocumentSource { get; set; }
		public int PageCount { get; set; } = 1;
		public double ZoomFactor { get; set; } = 1;
		public ZoomMode ZoomMode { get; set; }

		public int CurrentPageNumber
		{
			get => _page;
			set {
				if (_page == value) return;
				_page = value;
				CurrentPageNumberChanged?.Invoke(this, new System.Windows.RoutedEventArgs());
			}
		}

		public event System.Windows.RoutedEventHandler CurrentPageNumberChanged;

		public ICommand FirstPageCommand { get; }
		public ICommand LastPageCommand { get; }
		public ICommand NextPageCommand { get; }
		public ICommand PreviousPageCommand { get; }
		public ICommand ZoomInCommand { get; }
		public ICommand ZoomOutCommand { get; }
		public ICommand PrintCommand { get; }
		public ICommand PrintDirectCommand { get; }
		public ICommand PageSetupCommand { get; }
		public ICommand ScaleCommand { get; }
		public ICommand ExportCommand { get; }
		public ICommand SendCommand { get; }
	}
}
