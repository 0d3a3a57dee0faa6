using System.Collections.Generic;
using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>A named column layout of a grid (its columns and filter).</summary>
	public class UiGridView {
		[XmlAttribute] public string Name { get; set; }
		[XmlAttribute] public string GridFilter { get; set; }
		public List<UiColumnBase> Columns { get; set; } = new List<UiColumnBase>();
	}
}
