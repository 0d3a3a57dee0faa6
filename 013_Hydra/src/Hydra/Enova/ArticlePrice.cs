using Worm;

namespace Hydra.Enova {
	/// <summary>An article's price of one price definition (table Ceny).</summary>
	[DbTable("Ceny", Schema = "")]
	public class ArticlePrice : DbObject<ArticlePrice> {
		[DbField("Towar", FieldFlags.Indexed)]
		public int ArticleId { get; set; }

		[DbField("Definicja")]
		public int PriceDefId { get; set; }

		[DbField("NettoValue", 18, 4)]
		public double NetValue { get; set; }
	}
}
