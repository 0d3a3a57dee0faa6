using System.Collections.Generic;

namespace Worm.Ui.Core {
	/// <summary>A text box offering hints (Values) while typing; any text may still be entered.</summary>
	public class UiHintTextBox : UiTextBox {
		public List<UiComboBoxValue> Values { get; set; } = new List<UiComboBoxValue>();
	}
}
