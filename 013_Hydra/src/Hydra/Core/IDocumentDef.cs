namespace Hydra.Core {
	/// <summary>A document definition (document type) of the ERP.</summary>
	public interface IDocumentDef {
		int Id { get; }
		string Shortcut { get; }
	}
}
