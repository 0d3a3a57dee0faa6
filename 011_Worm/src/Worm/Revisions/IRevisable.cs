namespace Worm.Revisions {
	/// <summary>An object whose saved states are kept as revisions.</summary>
	public interface IRevisable {
		DbSet<Revision> Revisions { get; }
	}
}
