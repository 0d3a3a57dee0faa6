/*
 * A labeled time picker whose StartTime, EndTime and Interval stay strings; AllowNullInput meets
 * INullabeInput.
 */
using System.Xml.Serialization;

namespace Worm.Ui.Core {
	public class UiTimePicker : UiLabeledControl, INullabeInput {
		[XmlAttribute] public bool AllowNullInput { get; set; }

		[XmlAttribute] public string ControlName { get; set; }
		[XmlAttribute] public string StartTime { get; set; }
		[XmlAttribute] public string EndTime { get; set; }
		[XmlAttribute] public string Interval { get; set; }
		[XmlAttribute] public string ReferencedObjectName { get; set; }
	}
}
