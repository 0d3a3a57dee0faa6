namespace Worm.Core {
	/// <summary>The state of a long operation as a progress window shows it.</summary>
	public interface IProgress {
		string Info { get; set; }
		int? Total { get; set; }
		int Position { get; set; }
		bool Cancel { get; set; }
	}
}
