using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>A control of a type named by Assembly and Control, created when the view opens.</summary>
	public class UiCustomControl : UiControl {
		[XmlAttribute] public string Assembly { get; set; }
		[XmlAttribute] public string Control { get; set; }
		[XmlAttribute] public bool DontConnectOnStartup { get; set; }

		[XmlAttribute] public string Caption { get; set; }
	}
}
