// Stand-in for DevExpress Printing (commercial, not served): only the members this project uses.
// No document engine, so exports report that none is here.
using System;
using System.Drawing.Printing;
using System.Windows;
using DevExpress.XtraPrinting;

namespace DevExpress.Xpf.Printing
{
	public interface IPrintableControl { }

	public class PageSettings
	{
		public PaperKind PaperKind { get; set; } = PaperKind.A4;
		public Margins Margins { get; set; } = new Margins(100, 100, 100, 100);
		public bool Landscape { get; set; }
	}

	public class PrintingSystem
	{
		public PageSettings PageSettings { get; } = new PageSettings();
	}

	public abstract class LinkBase
	{
		public PrintingSystem PrintingSystem { get; } = new PrintingSystem();
		public PaperKind PaperKind { get => PrintingSystem.PageSettings.PaperKind; set => PrintingSystem.PageSettings.PaperKind = value; }
		public Margins Margins { get => PrintingSystem.PageSettings.Margins; set => PrintingSystem.PageSettings.Margins = value; }
		public bool Landscape { get => PrintingSystem.PageSettings.Landscape; set => PrintingSystem.PageSettings.Landscape = value; }

		public void ShowPrintPreviewDialog(Window owner) =>
			new Window { Owner = owner, Content = new DocumentPreviewControl { DocumentSource = this } }.ShowDialog();

		/// <summary>
		/// Each ExportTo method here throws NotSupportedException and writes no file, unlike
		/// DevExpress, which builds the document and saves it to the path.
		/// </summary>
		static void NoEngine() => throw new NotSupportedException("The DevExpress document engine is not served here.");
		public void ExportToPdf(string path) => NoEngine();
		public void ExportToHtml(string path) => NoEngine();
		public void ExportToMht(string path) => NoEngine();
		public void ExportToRtf(string path) => NoEngine();
		public void ExportToXls(string path) => NoEngine();
		public void ExportToXlsx(string path) => NoEngine();
		public void ExportToXlsx(string path, XlsxExportOptions options) => NoEngine();
		public void ExportToCsv(string path) => NoEngine();
		public void ExportToText(string path) => NoEngine();
		public void ExportToImage(string path, System.Drawing.Imaging.ImageFormat format) => NoEngine();
	}

	public class PrintableControlLink : LinkBase
	{
		public PrintableControlLink(IPrintableControl control) { PrintableControl = control; }
		public IPrintableControl PrintableControl { get; }
		public object ReportHeaderData { get; set; }
		public DataTemplate ReportHeaderTemplate { get; set; }
	}

	public static class TextExportSettings
	{
		public static readonly DependencyProperty XlsxFormatStringProperty = Dp.Att<PrintableControlLink>("XlsxFormatString", typeof(string));
	}
}
