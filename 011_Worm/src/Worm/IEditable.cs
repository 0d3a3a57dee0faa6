namespace Worm {
	/// <summary>An object edited under a lock that other workstations see.</summary>
	public interface IEditable {
		bool IsRemotelyLocked { get; set; }
		Result BeginEdit();
		Result EndEdit();
	}
}
