namespace Worm.Ui.Core {
	/// <summary>A grid control of a view, handed to custom controls through CustomControl2Args.</summary>
	public interface IDataGrid {
	}
}
