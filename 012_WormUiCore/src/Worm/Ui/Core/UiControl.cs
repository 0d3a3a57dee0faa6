using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>An element bound to a property (Binding) of the object or of its Context property.</summary>
	public abstract class UiControl : UiElement {
		[XmlAttribute] public string Binding { get; set; }
		[XmlAttribute] public string Context { get; set; }
		[XmlAttribute] public bool ReadOnly { get; set; }

		[XmlAttribute] public string IsEnableBinding { get; set; }
		[XmlAttribute] public double MinWidth { get; set; }
		[XmlAttribute] public double MinHeight { get; set; }
		[XmlAttribute] public double MaxWidth { get; set; }
		[XmlAttribute] public double MaxHeight { get; set; }
		[XmlAttribute] public bool IsEditableWhenNew { get; set; }
		[XmlAttribute] public bool IsReadonly { get; set; }
	}
}
