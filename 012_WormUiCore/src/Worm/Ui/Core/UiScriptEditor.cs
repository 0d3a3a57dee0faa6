/*
 * A script control that also stores ShowLineNumbers and Syntax attributes.
 */
using System.Xml.Serialization;

namespace Worm.Ui.Core {
	public class UiScriptEditor : UiScript {
		[XmlAttribute] public bool ShowLineNumbers { get; set; }
		[XmlAttribute] public string Syntax { get; set; }
	}
}
