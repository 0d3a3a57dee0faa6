using System;

namespace Worm {
	/// <summary>What happened to an object, as told to TableAdapter.ObjectChanged listeners; a mask in Notifier.RegisterAdapters.</summary>
	[Flags]
	public enum OperationType {
		Insert = 1,
		Update = 2,
		Delete = 4,
		Edit = 8,
		Modify = 16,
		Changed = 32,
		Remove = 64,
		Save = 128,
		Load = 256,
		BeginEdit = 512,
		EndEdit = 1024,
		Lock = 2048,
		UnLock = 4096,
		ForcedUnlock = 8192
	}
}
