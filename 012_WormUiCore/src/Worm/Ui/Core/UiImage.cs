using System.Xml.Serialization;

namespace Worm.Ui.Core {
	public class UiImage : UiControl {
		[XmlAttribute] public bool ShowMenu { get; set; }
		[XmlAttribute] public ShowMenuMode ShowMenuMode { get; set; }
	}
}
