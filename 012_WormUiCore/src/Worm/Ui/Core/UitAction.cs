using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>An action that opens template UitTemplateName of a Uit container (FileName, read as UitType says).</summary>
	public class UitAction : UiActionBase {
		[XmlAttribute] public UitType UitType { get; set; }
		[XmlAttribute] public string FileName { get; set; }
		[XmlAttribute] public string UitTemplateName { get; set; }

		[XmlAttribute] public UitActionContext UitActionContext { get; set; }
	}
}
