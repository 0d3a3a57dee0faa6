using System.Collections.Generic;
using System.Xml.Serialization;

namespace Worm.Ui.Core {
	public class UiAction : UiActionBase {
		[XmlAttribute] public UiActionType ActionType { get; set; }
		/// <summary>Name of the custom control in the same container whose method the action calls.</summary>
		[XmlAttribute] public string UiCustomControlRef { get; set; }
		[XmlAttribute] public string ScriptName { get; set; }
		[XmlAttribute] public string Namespace { get; set; }

		[XmlAttribute] public bool UseAllLines { get; set; }
		[XmlAttribute] public bool UseDataContext { get; set; }
		[XmlAttribute] public ActionSourceType SourceType { get; set; }
		/// <summary>Types of the arguments the bound method takes.</summary>
		public List<ActionParameter> Parameters { get; set; } = new List<ActionParameter>();
		/// <summary>The script the action runs (ScriptName), found when the action is first invoked.</summary>
		[XmlIgnore] public UiScript Script { get; set; }
		/// <summary>The confirmation asked before the action runs; none when its Text and Title are empty.</summary>
		public UiMessage Message { get; set; }
	}
}
