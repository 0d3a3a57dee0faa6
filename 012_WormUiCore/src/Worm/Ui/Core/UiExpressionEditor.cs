/*
 * Same settings as UiTextBox; only its type sets it apart.
 */
namespace Worm.Ui.Core {
	public class UiExpressionEditor : UiTextBox {
	}
}
