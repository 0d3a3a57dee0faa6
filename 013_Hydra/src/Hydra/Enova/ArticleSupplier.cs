/*
 * Links an article to a contractor that supplies it, with a flag for the default supplier.
 */
using Worm;

namespace Hydra.Enova {
	/// <summary>A supplier of an article (table DostawcyTowaru).</summary>
	[DbTable("DostawcyTowaru", Schema = "")]
	public class ArticleSupplier : DbObject<ArticleSupplier> {
		[DbField("Towar", FieldFlags.Indexed)]
		public int ArticleId { get; set; }

		[DbField("Dostawca")]
		public int ContractorId { get; set; }

		[DbField("Domyslny")]
		public bool IsDefault { get; set; }

		/// <summary>
		/// Queries the contractor again on every access and caches nothing.
		/// </summary>
		public Contractor Contractor => DbObject<Contractor>.Get(ContractorId);
	}
}
