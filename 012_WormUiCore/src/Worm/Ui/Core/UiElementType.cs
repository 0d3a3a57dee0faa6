namespace Worm.Ui.Core {
	/// <summary>The kind of a view element (UiHelper.GetUiElementType): a list's container acts on its Row, a grid view's on a GridRow.</summary>
	public enum UiElementType {
		None,
		Container,
		Row,
		GridRow,
		Grid,
		Control,
		Action
	}
}
