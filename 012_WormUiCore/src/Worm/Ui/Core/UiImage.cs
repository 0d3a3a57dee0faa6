/*
 * An image control with a label, and an optional menu set by ShowMenuMode.
 */
using System.Xml.Serialization;

namespace Worm.Ui.Core {
	public class UiImage : UiLabeledControl {
		[XmlAttribute] public bool ShowMenu { get; set; }
		[XmlAttribute] public ShowMenuMode ShowMenuMode { get; set; }
	}
}
