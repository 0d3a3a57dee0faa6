using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>A view made of layout groups (the start page).</summary>
	public class UiLayout : UiContainer {
		[XmlAttribute] public UiOrientation Orientation { get; set; }
	}
}
