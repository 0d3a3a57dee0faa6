using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>A group of a layout view; Children are its views or nested groups.</summary>
	public class UiLayoutGroup : UiControl {
		[XmlAttribute] public UiOrientation Orientation { get; set; }
		[XmlAttribute] public GroupBoxView View { get; set; }
		/// <summary>The header the user gave the group.</summary>
		[XmlAttribute] public string DisplayText { get; set; }
		public List<UiElement> Children { get; set; } = new List<UiElement>();

		public event Action<UiLayoutGroup> HeaderChanged;

		public void OnHeaderChanged(UiLayoutGroup group) {
			HeaderChanged?.Invoke(group);
		}
	}
}
