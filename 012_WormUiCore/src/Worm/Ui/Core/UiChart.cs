using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>The chart drawn from a pivot table.</summary>
	public class UiChart : UiControl {
		[XmlAttribute] public bool Visible { get; set; }
		/// <summary>Name of the series view type, e.g. "SideBySideBarSeries2D".</summary>
		[XmlAttribute] public string SeriesType { get; set; }
		[XmlAttribute] public bool ShowPointLabels { get; set; }
		[XmlAttribute] public bool ShowZeroLevel { get; set; }
		[XmlAttribute] public bool ShowLegend { get; set; } = true;
		[XmlAttribute] public bool SelectionOnly { get; set; }
		[XmlAttribute] public bool ProvideDataByColumns { get; set; }
		[XmlAttribute] public bool ShowChartColumnTotals { get; set; }
		[XmlAttribute] public bool ShowChartRowTotals { get; set; }
	}
}
