using Worm;

namespace Hydra.Core {
	/// <summary>A document known by its id and number.</summary>
	public interface IDocument : INamedObject {
	}
}
