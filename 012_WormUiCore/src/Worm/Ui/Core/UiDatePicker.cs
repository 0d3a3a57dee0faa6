/*
 * Labeled date control; AllowNullInput backs the INullabeInput interface it implements.
 */
using System.Xml.Serialization;

namespace Worm.Ui.Core {
	public class UiDatePicker : UiLabeledControl, INullabeInput {
		[XmlAttribute] public bool AllowNullInput { get; set; }
	}
}
