namespace Hydra.Core {
	/// <summary>A store (warehouse) of the ERP.</summary>
	public interface IStore {
		int Id { get; }
		string Shortcut { get; }
	}
}
