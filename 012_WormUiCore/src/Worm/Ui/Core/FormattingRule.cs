using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>Colours a grid row or cell where Expression holds; a higher Priority wins.</summary>
	public class FormattingRule {
		[XmlAttribute] public string Expression { get; set; }
		[XmlAttribute] public string BackgroundColor { get; set; }
		[XmlAttribute] public string ForegroundColor { get; set; }
		[XmlAttribute] public int Priority { get; set; }
	}
}
