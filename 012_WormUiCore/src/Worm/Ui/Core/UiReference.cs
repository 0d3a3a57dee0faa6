using System.Xml.Serialization;

namespace Worm.Ui.Core {
	public class UiReference : UiObjectBase {
		/// <summary>Path of the object whose property the reference shows, e.g. "Order.Customer".</summary>
		[XmlAttribute] public string NestedBinding { get; set; }
	}
}
