/*
 * A contractor, seen only by its id and shortcut.
 */
namespace Hydra.Core {
	public interface IContractor {
		int Id { get; }
		string Shortcut { get; }
	}
}
