using System;

namespace Worm.Ui.Core {
	/// <summary>
	/// Where an action is shown, as flags: a grid shows the Menu ones in its bar and the Row ones in its row menu.
	/// Each named place has its own bit; Default (no place set) and GridMenu are in the bar, ContextMenu in the row menu.
	/// </summary>
	[Flags]
	public enum UiButtonPlace {
		Menu = 1,
		ToolBar = 2,
		Row = 4,
		Property = 8,
		Default = 16 | Menu,
		GridMenu = 32 | Menu,
		ContextMenu = 64 | Row
	}
}
