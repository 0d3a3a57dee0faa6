namespace Worm {
	/// <summary>A line numbered over the whole list (LineNr) and among its siblings (LevelLineNr).</summary>
	public interface INumberedLine {
		int LineNr { get; set; }
		int LevelLineNr { get; set; }
	}
}
