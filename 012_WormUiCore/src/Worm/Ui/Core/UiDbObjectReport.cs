using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>A printout of one object, offered on the object's views.</summary>
	public class UiDbObjectReport : UiBasePrintReport {
		/// <summary>Opened in its own window rather than in a tab.</summary>
		[XmlAttribute] public bool ShowInWindow { get; set; }
	}
}
