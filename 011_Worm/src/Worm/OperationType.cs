namespace Worm {
	/// <summary>What happened to an object, as told to TableAdapter.ObjectChanged listeners.</summary>
	public enum OperationType {
		Insert,
		Update,
		Delete,
		Edit,
		Modify,
		Changed,
		Remove,
		Save,
		Load,
		BeginEdit,
		EndEdit,
		Lock,
		UnLock,
		ForcedUnlock
	}
}
