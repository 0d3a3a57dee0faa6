// Stand-in for ICSharpCode.AvalonEdit Editing (not served): only the members this project uses.
namespace ICSharpCode.AvalonEdit.Editing {
	public sealed class Caret {
		public int Offset { get; set; }
	}
}
