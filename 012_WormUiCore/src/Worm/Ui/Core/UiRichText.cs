/*
 * A rich-text control whose label and font settings come from UiLabeledControl.
 */
namespace Worm.Ui.Core {
	public class UiRichText : UiLabeledControl {
	}
}
