using Worm;

namespace Hydra.Enova {
	/// <summary>Gives the prices of one article.</summary>
	public class PriceWorkerFactory {
		private readonly Article _article;

		public PriceWorkerFactory(Article article) {
			_article = article;
		}

		/// <summary>The article's price of the definition; a new zero price when it has none.</summary>
		public ArticlePrice GetPrice(PriceDef def) {
			int articleId = _article.Id, defId = def.Id;
			return DbObject<ArticlePrice>.Get(p => p.ArticleId == articleId && p.PriceDefId == defId)
				?? new ArticlePrice { ArticleId = articleId, PriceDefId = defId };
		}
	}
}
