namespace Worm.Attachments {
	/// <summary>An object with files attached.</summary>
	public interface IAttachable : IDbObject {
		DbSet<Attachment> Attachments { get; }
		bool HasAttachments { get; }
	}
}
