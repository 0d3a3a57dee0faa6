// Stand-in for ICSharpCode.AvalonEdit Highlighting.Xshd (not served): only the members this project uses.
using System.Xml;
using System.Xml.Linq;

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd {
	public static class HighlightingLoader {
		public static IHighlightingDefinition Load(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver) {
			var root = XDocument.Load(reader).Root;
			if (root.Name.LocalName != "SyntaxDefinition")
				throw new XmlException("Expected a SyntaxDefinition element, found " + root.Name.LocalName + ".");
			return new XmlHighlightingDefinition((string)root.Attribute("name"));
		}
	}
}
