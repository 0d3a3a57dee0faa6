using System.Xml.Serialization;

namespace Worm.Ui.Core.UiElements {
	/// <summary>A gauge of a report: the current value between a start and an end value, each read from a column.</summary>
	public class UiGaugeAnalog : UiGrid {
		[XmlAttribute] public AnalogGaugeType GaugeType { get; set; }
		[XmlAttribute] public CircularGaugeType CircularGaugeType { get; set; }
		[XmlAttribute] public GaugeModel GaugeModel { get; set; }
		[XmlAttribute] public LabelPostion LabelPostion { get; set; }
		[XmlAttribute] public string Title { get; set; }
		[XmlAttribute] public string StartColumn { get; set; }
		[XmlAttribute] public string EndColumn { get; set; }
		[XmlAttribute] public string CurrentColumn { get; set; }
		[XmlAttribute] public bool ShowPercent { get; set; }
	}
}
