namespace Hydra.Enova.Kernel {
	/// <summary>Enova's kind of an article (3: a service, which has no stock).</summary>
	public enum ItemType {
		Service = 3
	}
}
