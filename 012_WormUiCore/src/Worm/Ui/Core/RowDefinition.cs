using System.Xml.Serialization;

namespace Worm.Ui.Core {
	public class RowDefinition {
		/// <summary>Height as WPF writes it: "Auto", "*", "2*" or pixels.</summary>
		[XmlAttribute] public string Height { get; set; }
	}
}
