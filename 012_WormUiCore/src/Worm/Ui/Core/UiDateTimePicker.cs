using System.Xml.Serialization;

namespace Worm.Ui.Core {
	public class UiDateTimePicker : UiControl, INullabeInput {
		[XmlAttribute] public bool AllowNullInput { get; set; }
	}
}
