// Stand-in for DevExpress Reports.UserDesigner (commercial, not served): only the members this project uses.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Reports.UserDesigner
{
	public class ReportDesigner : Control
	{
		public object DocumentSource { get; private set; }

		public void OpenDocument(object report) => DocumentSource = report;

		public void ShowWindow(DependencyObject owner) => new Window { Owner = Window.GetWindow(owner), Content = this }.Show();
	}
}
