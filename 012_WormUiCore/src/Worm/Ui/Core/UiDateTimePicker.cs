/*
 * Same settings as UiDatePicker; only its type sets it apart.
 */
namespace Worm.Ui.Core {
	public class UiDateTimePicker : UiDatePicker {
	}
}
