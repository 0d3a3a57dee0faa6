using System;
using Hydra.Core;
using Worm;

namespace Hydra.Enova {
	/// <summary>A lot (delivery) of an article in a store, by its code (table Partie); Quantity is what remains.</summary>
	[DbTable("Partie", Schema = "")]
	public class LotGroup : DbObject<LotGroup>, ILot, IEnovaObject {
		private Article _article;

		[DbField("Kod", 50, FieldFlags.Indexed)]
		public string Shortcut { get; set; }

		[DbField("Towar", FieldFlags.Indexed)]
		public int ArticleId { get; set; }

		[DbField("Magazyn")]
		public int StoreId { get; set; }

		[DbField("Ilosc", 18, 4)]
		public double Quantity { get; set; }

		[DbField("Data")]
		public DateTime Date { get; set; }

		public Article Article => _article ?? (_article = DbObject<Article>.Get(ArticleId));

		IArticle ILot.Article => Article;

		double ILot.Available => Quantity;

		/// <summary>The lot with the code of the article (of any article when none is given), or null.</summary>
		public static LotGroup Get(string shortcut, Article article) {
			if (shortcut == null)
				return null;
			int articleId = article?.Id ?? ZeroId;
			return article == null ? Get(l => l.Shortcut == shortcut) : Get(l => l.Shortcut == shortcut && l.ArticleId == articleId);
		}

		/// <summary>The lot with the code of the article, or a new (unsaved) one.</summary>
		public static LotGroup GetOrCreate(string shortcut, Article article) {
			return Get(shortcut, article) ?? new LotGroup { Shortcut = shortcut, ArticleId = article?.Id ?? ZeroId };
		}

		public override string ToString() => Shortcut;
	}
}
