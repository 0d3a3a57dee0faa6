using System.Xml.Serialization;

namespace Worm.Ui.Core {
	public class UiCheckBox : UiControl {
		[XmlAttribute] public string Expression { get; set; }
		[XmlAttribute] public bool IsTreeState { get; set; }
	}
}
