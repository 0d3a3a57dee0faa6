// Stand-in for DevExpress XtraPrinting (commercial, not served): only the members this project uses.
namespace DevExpress.XtraPrinting
{
	public enum ExportFormat { Pdf, Htm, Mht, Rtf, Xls, Xlsx, Csv, Txt, Image, Xps }
	public enum TextExportMode { Value, Text }
	public enum XlsxExportMode { SingleFile, SingleFilePageByPage, DifferentFiles }

	public class Link { }

	public class XlsxExportOptions
	{
		public TextExportMode TextExportMode { get; set; }
		public XlsxExportMode ExportMode { get; set; }
		public string SheetName { get; set; }
	}
}
