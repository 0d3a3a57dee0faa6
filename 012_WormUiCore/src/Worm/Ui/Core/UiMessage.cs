using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>The confirmation an action asks for before it runs.</summary>
	public class UiMessage {
		[XmlAttribute] public string Text { get; set; }
		[XmlAttribute] public string Title { get; set; }
		[XmlAttribute] public UiMessageButton Buttons { get; set; }
		[XmlAttribute] public UiMessageIcon Icon { get; set; }
	}
}
