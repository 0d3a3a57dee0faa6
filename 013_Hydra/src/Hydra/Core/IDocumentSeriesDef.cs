/*
 * A document series definition, exposing only its id and shortcut.
 */
namespace Hydra.Core {
	public interface IDocumentSeriesDef {
		int Id { get; }
		string Shortcut { get; }
	}
}
