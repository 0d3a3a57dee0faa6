using Worm;

namespace Hydra.Enova {
	/// <summary>An object stored in the Enova database.</summary>
	public interface IEnovaObject : IDbObject {
	}
}
