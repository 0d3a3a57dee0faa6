namespace Worm.Ui.Core {
	/// <summary>Raised by a custom control when the view showing it should reload.</summary>
	public delegate void UiCustomControlEventArgs();
}
