namespace Worm.Ui.Core {
	/// <summary>A custom control that is also given the grid its action was started from.</summary>
	public interface ICustomControl2 : ICustomControl {
		void Connect(object obj, CustomControl2Args args);
	}
}
