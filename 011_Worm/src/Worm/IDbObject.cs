namespace Worm {
	/// <summary>An object mapped to a table row.</summary>
	public interface IDbObject {
		int Id { get; }
		bool IsNew { get; }
		bool IsReadOnly { get; }
		TableAdapter GetAdapter();
		Result Save();
		Result Delete();
		Result Load(int id);
		Result Reload(bool bypassCache);
	}
}
