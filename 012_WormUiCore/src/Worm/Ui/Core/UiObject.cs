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
		/// <summary>The properties of the view's object whose change makes the lookup reload its items.</summary>
		[XmlAttribute] public string UpdateItemsByContext { get; set; }
	}
}
