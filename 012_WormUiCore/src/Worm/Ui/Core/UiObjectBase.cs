using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>A control choosing a related object; Filter limits the objects offered.</summary>
	public abstract class UiObjectBase : UiLabeledControl {
		[XmlAttribute] public string Filter { get; set; }

		[XmlAttribute] public string ItemsSource { get; set; }
		[XmlAttribute] public string OrderBy { get; set; }
		[XmlAttribute] public bool DelButton { get; set; }
	}
}
