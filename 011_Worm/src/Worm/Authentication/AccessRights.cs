using System;

namespace Worm.Authentication {
	/// <summary>What a role or user may do with a permission's objects. Aliases name the same bit.</summary>
	[Flags]
	public enum AccessRights {
		Forbidden = 0,
		None = Forbidden,
		Read = 1,
		View = Read,
		Browse = Read,
		Retrieve = Read,
		Update = 2,
		Edit = Update,
		Modify = Update,
		Change = Update,
		EditData = Update,
		Edition = Update,
		Create = 4,
		Add = Create,
		Delete = 8,
		Execute = 16,
		IsExecutable = Execute,
		TakePart = Execute,
		Print = Execute,
		Design = 32,
		Administration = 64,
		All = Read | Update | Create | Delete,
		FullAccess = All | Execute | Design,
		Full = FullAccess | Administration,
		FullAccessAndOwn = Full
	}
}
