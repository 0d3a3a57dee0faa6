using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>One value (Binding) offered by a combo box or a filter, with its shown text.</summary>
	public class UiComboBoxValue {
		public UiComboBoxValue() {
		}

		public UiComboBoxValue(string binding, string text) {
			Binding = binding;
			Text = text;
		}

		[XmlAttribute] public string Binding { get; set; }
		[XmlAttribute] public string Text { get; set; }

		/// <summary>Whether both lists hold the same values and texts in the same order (null equals only null).</summary>
		public static bool AreEqual(IEnumerable<UiComboBoxValue> left, IEnumerable<UiComboBoxValue> right) {
			if (left == null || right == null) return left == null && right == null;
			return left.Select(v => (v.Binding, v.Text)).SequenceEqual(right.Select(v => (v.Binding, v.Text)));
		}
	}
}
