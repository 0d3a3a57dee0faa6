/*
 * An object-choosing control that adds nothing to UiObjectBase's filter and item settings.
 */
namespace Worm.Ui.Core {
	public class UiMultiObject : UiObjectBase {
	}
}
