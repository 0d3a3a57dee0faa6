// Stand-in for ICSharpCode.AvalonEdit Highlighting (not served): only the members this project uses.
namespace ICSharpCode.AvalonEdit.Highlighting {
	internal sealed class XmlHighlightingDefinition : IHighlightingDefinition {
		public XmlHighlightingDefinition(string name) {
			Name = name;
		}

		public string Name { get; }
	}
}
