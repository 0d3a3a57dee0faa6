/*
 * A labeled check box with Expression and IsTreeState written as XML attributes.
 */
using System.Xml.Serialization;

namespace Worm.Ui.Core {
	public class UiCheckBox : UiLabeledControl {
		[XmlAttribute] public string Expression { get; set; }
		[XmlAttribute] public bool IsTreeState { get; set; }
	}
}
