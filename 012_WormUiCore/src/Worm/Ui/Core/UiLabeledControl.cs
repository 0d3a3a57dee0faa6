using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>A field control shown with its Text as a label (TextWidth wide), in its own font size and colour.</summary>
	public abstract class UiLabeledControl : UiControl {
		[XmlAttribute] public string TextWidth { get; set; }
		[XmlAttribute] public string FontSize { get; set; }
		[XmlAttribute] public string FontColor { get; set; }
	}
}
