using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>Print settings kept with a grid.</summary>
	public class PageSetup {
		/// <summary>"left;right;top;bottom".</summary>
		[XmlAttribute] public string Margins { get; set; } = "20;20;40;40";
		[XmlAttribute] public string PaperKind { get; set; } = "A4";
		[XmlAttribute] public bool Landscape { get; set; }
	}
}
