/*
 * A plain label, not a UiLabeledControl, with its own font size, colour and bold flag.
 */
using System.Xml.Serialization;

namespace Worm.Ui.Core {
	public class UiLabel : UiControl {
		[XmlAttribute] public string FontSize { get; set; }
		[XmlAttribute] public string FontColor { get; set; }
		[XmlAttribute] public bool IsBold { get; set; }
	}
}
