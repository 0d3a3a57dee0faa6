using System.Xml.Serialization;

namespace Worm.Ui.Core {
	public class ColumnDefinition {
		/// <summary>Width as WPF writes it: "Auto", "*", "2*" or pixels.</summary>
		[XmlAttribute] public string Width { get; set; }
	}
}
