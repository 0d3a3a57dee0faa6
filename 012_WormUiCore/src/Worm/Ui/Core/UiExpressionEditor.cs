namespace Worm.Ui.Core {
	public class UiExpressionEditor : UiControl {
	}
}
