// Stand-in for ICSharpCode.AvalonEdit Document (not served): only the members this project uses.
namespace ICSharpCode.AvalonEdit.Document {
	public interface ISegment {
		int Offset { get; }
		int Length { get; }
		int EndOffset { get; }
	}
}
