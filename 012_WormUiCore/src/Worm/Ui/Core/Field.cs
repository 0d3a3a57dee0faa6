using System.Collections.Generic;
using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>A field of a pivot table (Binding is its data column).</summary>
	public class Field : UiColumnBase {
		[XmlAttribute] public string Name { get; set; }
		[XmlAttribute] public UiFieldArea Area { get; set; }
		[XmlAttribute] public int AreaIndex { get; set; }
		[XmlAttribute] public double Height { get; set; }
		[XmlAttribute] public bool IsHidden { get; set; }
		[XmlAttribute] public bool IsImage { get; set; }
		[XmlAttribute] public bool ShowTotals { get; set; } = true;
		[XmlAttribute] public UiSortOrder SortOrder { get; set; }
		/// <summary>Name of the field whose values order this one.</summary>
		[XmlAttribute] public string SortByField { get; set; }
		[XmlAttribute] public UiGroupInterval GroupInterval { get; set; }
		[XmlAttribute] public string FormatString { get; set; }
		/// <summary>Names of the DevExpress summary kinds, e.g. "Sum".</summary>
		[XmlAttribute] public string SummaryType { get; set; }
		[XmlAttribute] public string SummaryDisplayType { get; set; }
		public string UnboundExpression { get; set; }
		[XmlAttribute] public string UnboundType { get; set; }
		[XmlAttribute] public PivotFilterType FilterType { get; set; }
		[XmlAttribute] public UiAllowedAreas AllowedAreas { get; set; } = UiAllowedAreas.All;
		public List<PivotFilter> Filters { get; set; } = new List<PivotFilter>();
		[XmlIgnore] public string FieldName => Binding;
	}
}
