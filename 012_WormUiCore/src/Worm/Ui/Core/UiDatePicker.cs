using System.Xml.Serialization;

namespace Worm.Ui.Core {
	public class UiDatePicker : UiControl, INullabeInput {
		[XmlAttribute] public bool AllowNullInput { get; set; }
	}
}
