using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>A value a pivot field's filter includes or excludes, as text with its type's full name.</summary>
	public class PivotFilter {
		public PivotFilter() {
		}

		public PivotFilter(string value, string type) {
			Value = value;
			Type = type;
		}

		[XmlAttribute] public string Value { get; set; }
		[XmlAttribute] public string Type { get; set; }
	}
}
