// Stand-in for ICSharpCode.AvalonEdit Highlighting (not served): only the members this project uses.
using System;
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Highlighting {
	public class HighlightingManager : IHighlightingDefinitionReferenceResolver {
		private readonly Dictionary<string, IHighlightingDefinition> _byName = new Dictionary<string, IHighlightingDefinition>();

		public static HighlightingManager Instance { get; } = new HighlightingManager();

		/// <summary>
		/// The extensions are ignored here; AvalonEdit also maps each extension to the definition.
		/// </summary>
		public void RegisterHighlighting(string name, string[] extensions, IHighlightingDefinition highlighting) {
			if (highlighting == null)
				throw new ArgumentNullException(nameof(highlighting));
			if (name != null)
				_byName[name] = highlighting;
		}

		public IHighlightingDefinition GetDefinition(string name) {
			return name != null && _byName.TryGetValue(name, out var definition) ? definition : null;
		}
	}
}
