using System.Xml.Serialization;
using System.Collections.Generic;
namespace Worm.Ui.Core {
	public class UiObject : UiObjectBase {
		[XmlAttribute] public bool AddButton { get; set; }
		[XmlAttribute] public bool DetailsButton { get; set; }
		[XmlAttribute] public bool ListButton { get; set; }
		[XmlAttribute] public string OnAdd { get; set; }
		public List<string> OnAddDefaultValues { get; set; } = new List<string>();
		[XmlAttribute] public UiObjectStyle Style { get; set; }
		[XmlAttribute] public bool UpdateItemsByContext { get; set; }
	}
}
