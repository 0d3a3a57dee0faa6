/*
 * A labeled combo box holding fixed Values as child elements, with Dictionary, ItemsSource, text
 * editing and sort order written as XML attributes.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Worm.Ui.Core {
	public class UiComboBox : UiLabeledControl {
		public List<UiComboBoxValue> Values { get; set; } = new List<UiComboBoxValue>();

		[XmlAttribute] public string Dictionary { get; set; }
		[XmlAttribute] public bool IsTextEditable { get; set; }
		[XmlAttribute] public string ItemsSource { get; set; }
		[XmlAttribute] public UiSortOrder SortOrder { get; set; }
	}
}
