/*
 * An article, seen only by its id and shortcut.
 */
namespace Hydra.Core {
	public interface IArticle {
		int Id { get; }
		string Shortcut { get; }
	}
}
