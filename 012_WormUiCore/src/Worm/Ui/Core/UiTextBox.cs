/*
 * A labeled text box whose input options are XML attributes. It meets INullabeInput through
 * AllowNullInput. It can be read from XML or built in code for a binding at a grid cell.
 */
using System.Xml.Serialization;

namespace Worm.Ui.Core {
	public class UiTextBox : UiLabeledControl, INullabeInput {
		/// <summary>
		/// XmlSerializer needs this parameterless constructor to read the box from XML.
		/// </summary>
		public UiTextBox() {
		}

		/// <summary>
		/// Sets binding, label text and grid cell, and names the box through GetUniqueName with the
		/// prefix TB.
		/// </summary>
		public UiTextBox(string binding, string text, int row, int column) {
			Binding = binding;
			Text = text;
			Row = row;
			Column = column;
			Name = StringExtension.GetUniqueName("TB");
		}

		[XmlAttribute] public bool AllowNullInput { get; set; }
		[XmlAttribute] public string Mask { get; set; }

		[XmlAttribute] public bool IsMultiline { get; set; }
		[XmlAttribute] public bool IsPassword { get; set; }
		[XmlAttribute] public bool IsReadOnly { get; set; }
		[XmlAttribute] public bool DisableValidate { get; set; }
		[XmlAttribute] public bool DisableOnKeyPressUpdate { get; set; }
		[XmlAttribute] public UiHorizontalAlignment HorizontalTextAlignment { get; set; }
		[XmlAttribute] public UiVerticalAlignment VerticalTextAlignment { get; set; }
	}
}
