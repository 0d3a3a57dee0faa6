namespace Worm {
	/// <summary>What a user may do with one property: None hides it, Read shows it read-only.</summary>
	public enum PropertyRights {
		None = 0,
		Hide = None,
		Read = 1,
		ReadOnly = Read,
		Reader = Read,
		Write = 2,
		ReadWrite = 3,
		All = ReadWrite,
		Show = ReadWrite,
		ShowAndHide = 4
	}
}
