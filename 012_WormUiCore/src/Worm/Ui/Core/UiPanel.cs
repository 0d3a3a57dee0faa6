/*
 * A container adding no members to UiContainer; its type alone sets it apart.
 */
namespace Worm.Ui.Core {
	public class UiPanel : UiContainer {
	}
}
