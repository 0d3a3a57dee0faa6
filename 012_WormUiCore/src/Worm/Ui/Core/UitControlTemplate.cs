using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>A control built from template Template of the Uit container File.</summary>
	public class UitControlTemplate : UiControl {
		[XmlAttribute] public UitType UitType { get; set; }
		[XmlAttribute] public string File { get; set; }
		[XmlAttribute] public string Template { get; set; }
	}
}
