using System.Xml.Serialization;

namespace Worm.Ui.Core {
	public class UiDateTimePicker : UiLabeledControl, INullabeInput {
		[XmlAttribute] public bool AllowNullInput { get; set; }
	}
}
