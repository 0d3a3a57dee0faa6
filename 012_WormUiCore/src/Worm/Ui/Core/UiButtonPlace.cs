namespace Worm.Ui.Core {
	public enum UiButtonPlace {
		Default,
		Menu,
		ToolBar,
		GridMenu,
		ContextMenu,
		Row,
		Property
	}
}
