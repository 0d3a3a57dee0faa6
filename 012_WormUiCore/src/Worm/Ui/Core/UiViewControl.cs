using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>A stored view shown inside a layout group, named by FullViewName (or Name).</summary>
	public class UiViewControl : UiControl {
		[XmlAttribute] public string FullViewName { get; set; }
	}
}
