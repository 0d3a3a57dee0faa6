namespace Worm.Ui.Core {
	/// <summary>The icon of an action's confirmation message; the values are those of WPF's MessageBoxImage.</summary>
	public enum UiMessageIcon {
		None = 0,
		Error = 16,
		Question = 32,
		Warning = 48,
		Information = 64
	}
}
