using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>An argument of an action's method, by its type's name.</summary>
	public class ActionParameter {
		[XmlAttribute] public string ParameterType { get; set; }
	}
}
