// Stand-in for DevExpress XtraReports (commercial, not served): only the members this project uses.
// No report engine, so exports report that none is here.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using DevExpress.XtraReports.Parameters;

namespace DevExpress.XtraReports.UI
{
	public enum ReportUnit { HundredthsOfAnInch, TenthsOfAMillimeter, Pixels }

	public class XRControl : Component
	{
		public string Name { get; set; }
		public object Tag { get; set; }
	}

	public class XRSubreport : XRControl
	{
		public XtraReport ReportSource { get; set; }
	}

	public class CalculatedField : Component
	{
		public string Name { get; set; }
		public string Expression { get; set; }
		public string DataMember { get; set; }
		public Type FieldType { get; set; }
	}

	public class XtraReport : XRControl
	{
		byte[] _layout;

		public object DataSource { get; set; }
		public string DataMember { get; set; } = "";
		public object DataSourceSchema { get; set; }
		public ParameterCollection Parameters { get; } = new ParameterCollection();
		public System.Collections.ObjectModel.Collection<CalculatedField> CalculatedFields { get; } = new System.Collections.ObjectModel.Collection<CalculatedField>();
		public string[] ScriptReferences { get; set; } = new string[0];
		public ReportUnit ReportUnit { get; set; }
		public PaperKind PaperKind { get; set; } = PaperKind.Letter;
		public int CurrentRowIndex { get; private set; }

		public event EventHandler DataSourceRowChanged;

		public object GetCurrentRow() => DataSource is IList list && CurrentRowIndex < list.Count ? list[CurrentRowIndex] : null;

		/// <summary>
		/// Only walks an IList data source raising DataSourceRowChanged per row, then resets
		/// CurrentRowIndex to 0; no pages are built and both arguments and DataMember are ignored,
		/// unlike DevExpress, which renders the document.
		/// </summary>
		public void CreateDocument(bool buildPagesInBackground = false)
		{
			var count = (DataSource as IList)?.Count ?? 0;
			for (CurrentRowIndex = 0; CurrentRowIndex < count; CurrentRowIndex++) DataSourceRowChanged?.Invoke(this, EventArgs.Empty);
			CurrentRowIndex = 0;
		}

		/// <summary>
		/// Writes back only the bytes last loaded, or nothing for a report never loaded; DevExpress
		/// serializes the report's current layout.
		/// </summary>
		public void SaveLayout(Stream stream)
		{
			if (_layout != null) stream.Write(_layout, 0, _layout.Length);
		}

		public void SaveLayout(string fileName)
		{
			using (var fs = File.Create(fileName)) SaveLayout(fs);
		}

		public static XtraReport FromFile(string path, bool loadState)
		{
			var report = new XtraReport();
			using (var fs = File.OpenRead(path)) report.LoadLayout(fs);
			return report;
		}

		public void LoadLayout(string fileName)
		{
			using (var fs = File.OpenRead(fileName)) LoadLayout(fs);
		}

		public void LoadLayout(Stream stream)
		{
			var ms = new MemoryStream();
			stream.CopyTo(ms);
			_layout = ms.ToArray();
		}

		static void NoEngine() => throw new NotSupportedException("The DevExpress report engine is not served here.");
		public void Print(string printerName = null) => NoEngine();
		public void ExportToPdf(string path) => NoEngine();
		public void ExportToHtml(string path) => NoEngine();
		public void ExportToMht(string path) => NoEngine();
		public void ExportToRtf(string path) => NoEngine();
		public void ExportToXls(string path) => NoEngine();
		public void ExportToXlsx(string path) => NoEngine();
		public void ExportToCsv(string path) => NoEngine();
		public void ExportToText(string path) => NoEngine();
		public void ExportToImage(string path, System.Drawing.Imaging.ImageFormat format) => NoEngine();
	}
}
