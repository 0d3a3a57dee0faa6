namespace Worm.Ui.Core {
	public class UiRichText : UiControl {
	}
}
