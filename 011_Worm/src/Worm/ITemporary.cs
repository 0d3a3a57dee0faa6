namespace Worm {
	/// <summary>An object that can be saved as a draft before its real save.</summary>
	public interface ITemporary {
		bool IsTemp { get; set; }
		bool IsTempNew { get; set; }
		Result SaveTemporary();
	}
}
