using Worm;

namespace Hydra.Enova {
	/// <summary>A further unit of an article: Ratio units of it make one unit of the article (table JednostkiTowaru).</summary>
	[DbTable("JednostkiTowaru", Schema = "")]
	public class ArticleUnit : DbObject<ArticleUnit> {
		[DbField("Towar", FieldFlags.Indexed)]
		public int ArticleId { get; set; }

		[DbField("Jednostka")]
		public int UnitOfMeasureId { get; set; }

		[DbField("Przelicznik", 18, 6)]
		public decimal Ratio { get; set; }
	}
}
