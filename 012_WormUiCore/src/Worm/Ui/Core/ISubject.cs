namespace Worm.Ui.Core {
	/// <summary>
	/// An interface standing for several mapped types (a BOM line's subject: item, process,
	/// instrumentation); a column of it chooses among those types.
	/// </summary>
	public interface ISubject {
	}
}
