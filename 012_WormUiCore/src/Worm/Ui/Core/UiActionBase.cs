using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>An action of a view: Binding names the method it runs.</summary>
	public abstract class UiActionBase : UiElement {
		[XmlAttribute] public string Binding { get; set; }
		[XmlAttribute] public string Description { get; set; }
		[XmlAttribute] public string Icon { get; set; }
		[XmlAttribute] public RefreshMode RefreshMode { get; set; }
		[XmlAttribute] public bool SoftRefresh { get; set; }

		[XmlAttribute] public UiButtonPlace Place { get; set; } = UiButtonPlace.Default;
		[XmlAttribute] public string KeyGesture { get; set; }
		/// <summary>Actions with a higher priority come first.</summary>
		[XmlAttribute] public int Priority { get; set; }
	}
}
