/*
 * Settings of a pivot grid, read from and written to XML: its fields, a chart, column widths, and
 * display, totals and print options. Fields, Chart and ColumnsWidths start non-null, so code can
 * add to them at once. These three are not marked as attributes, so XmlSerializer writes them as
 * child elements. Unset booleans read false, except the totals and print flags, which start true.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Worm.Ui.Core {
	public class UiPivotGrid : UiGrid {
		public List<Field> Fields { get; set; } = new List<Field>();
		public UiChart Chart { get; set; } = new UiChart();
		/// <summary>
		/// One width per column, in column order, each kept as a double element.
		/// </summary>
		public List<double> ColumnsWidths { get; set; } = new List<double>();
		[XmlAttribute] public string PivotFilter { get; set; }
		[XmlAttribute] public FilterInteractionMode FilterInteractionMode { get; set; }
		[XmlAttribute] public UiFieldRowTotalsLocation FieldRowTotalsLocation { get; set; }
		[XmlAttribute] public UiFieldColumnTotalsLocation FieldColumnTotalsLocation { get; set; }
		[XmlAttribute] public UiFieldUnboundExpressionMode FieldUnboundExpressionMode { get; set; }
		[XmlAttribute] public bool AllRowsExpanded { get; set; }
		[XmlAttribute] public bool AllowCellEditing { get; set; }
		[XmlAttribute] public bool FixedRowHeaders { get; set; }
		/// <summary>
		/// An XML without these attributes leaves the defaults: width 100, height 20 and offset 20.
		/// </summary>
		[XmlAttribute] public double RowTreeWidth { get; set; } = 100;
		[XmlAttribute] public double RowTreeHeight { get; set; } = 20;
		[XmlAttribute] public double RowTreeOffset { get; set; } = 20;
		/// <summary>
		/// These flags start true, so an XML lacking them reads every totals and print option as
		/// on.
		/// </summary>
		[XmlAttribute] public bool ShowColumnGrandTotals { get; set; } = true;
		[XmlAttribute] public bool ShowColumnTotals { get; set; } = true;
		[XmlAttribute] public bool ShowRowGrandTotals { get; set; } = true;
		[XmlAttribute] public bool ShowRowTotals { get; set; } = true;
		[XmlAttribute] public bool PrintColumnHeaders { get; set; } = true;
		[XmlAttribute] public bool PrintDataHeaders { get; set; } = true;
		[XmlAttribute] public bool PrintFilterHeaders { get; set; } = true;
		[XmlAttribute] public bool PrintRowHeaders { get; set; } = true;
		[XmlAttribute] public bool PrintHeadersOnEveryPage { get; set; } = true;
		[XmlAttribute] public bool PrintHorzLines { get; set; } = true;
		[XmlAttribute] public bool PrintVertLines { get; set; } = true;
		/// <summary>
		/// Unlike the print flags above, this one is false when the XML omits it.
		/// </summary>
		[XmlAttribute] public bool PrintUnusedFilterFields { get; set; }
	}
}
