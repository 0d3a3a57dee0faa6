using System.Collections.Generic;
using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>An entry of a grid's add menu: adds an object of Type, or through its Property when set.</summary>
	public class UiAddButton {
		[XmlAttribute] public string Type { get; set; }
		[XmlAttribute] public string Property { get; set; }
		[XmlAttribute] public string Text { get; set; }
		[XmlAttribute] public string Icon { get; set; }
		[XmlAttribute] public string KeyGesture { get; set; }
		/// <summary>Condition limiting the objects offered when adding through Property.</summary>
		[XmlAttribute] public string Filter { get; set; }
		/// <summary>"Property=value" pairs set on the added object.</summary>
		public List<string> DefaultValues { get; set; } = new List<string>();
	}
}
