/*
 * Base of a grid view's columns; Binding, Text and Width are written as XML attributes.
 */
using System.Xml.Serialization;

namespace Worm.Ui.Core {
	public abstract class UiColumnBase {
		[XmlAttribute] public string Binding { get; set; }
		[XmlAttribute] public string Text { get; set; }
		[XmlAttribute] public double Width { get; set; }
	}
}
