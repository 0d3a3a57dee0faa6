// Stand-in for ICSharpCode.AvalonEdit Highlighting (not served): only the members this project uses.
namespace ICSharpCode.AvalonEdit.Highlighting {
	public interface IHighlightingDefinition {
		string Name { get; }
	}
}
