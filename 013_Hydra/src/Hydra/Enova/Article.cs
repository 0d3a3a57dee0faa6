using System.Collections.Generic;
using System.Linq;
using Hydra.Core;
using Worm;

namespace Hydra.Enova {
	/// <summary>An article (table Towary): its unit, stock levels, stock, prices and suppliers.</summary>
	[DbTable("Towary", Schema = "")]
	public class Article : NamedEnovaObject<Article>, IArticle {
		private UnitOfMeasure _unitOfMeasure;
		private PriceWorkerFactory _priceWorker;

		[DbField("Jednostka")]
		public int UnitOfMeasureId { get; set; }

		[DbField("StanMinimalny", 18, 4)]
		public double MinStockQuantity { get; set; }

		[DbField("StanMaksymalny", 18, 4)]
		public double MaxStockQuantity { get; set; }

		public UnitOfMeasure UnitOfMeasure {
			get => _unitOfMeasure ?? (_unitOfMeasure = DbObject<UnitOfMeasure>.Get(UnitOfMeasureId));
			set {
				_unitOfMeasure = value;
				UnitOfMeasureId = value?.Id ?? ZeroId;
			}
		}

		/// <summary>The code of the article's unit.</summary>
		public string Um => UnitOfMeasure?.Shortcut;

		/// <summary>The default supplier (or any supplier when none is default).</summary>
		public ArticleSupplier Supplier => IsNew ? null : DbObject<ArticleSupplier>.Where(s => s.ArticleId == Id).OrderByDesc(s => s.IsDefault).Get();

		public PriceWorkerFactory PriceWorker => _priceWorker ?? (_priceWorker = new PriceWorkerFactory(this));

		public ArticlePrice GetPrice(PriceDef def) => PriceWorker.GetPrice(def);

		/// <summary>The stock of the article in all stores.</summary>
		public ArticleStock GetStock() => new ArticleStock(DbObject<LotGroup>.Where(l => l.ArticleId == Id).Load());

		public ArticleStock GetStock(Store store) => GetStock(new[] { store });

		public ArticleStock GetStock(IEnumerable<Store> stores) {
			int[] ids = stores.Where(s => s != null).Select(s => s.Id).ToArray();
			return new ArticleStock(ids.Length == 0 ? new List<LotGroup>() : DbObject<LotGroup>.Where(l => l.ArticleId == Id).WhereIn(l => l.StoreId, ids).Load());
		}

		/// <summary>The quantity in the article's unit converted to the unit um (by the article's conversion of um).</summary>
		public decimal CalcQuantity(decimal quantity, string um) {
			if (string.IsNullOrEmpty(um) || um == Um)
				return quantity;
			UnitOfMeasure unit = DbObject<UnitOfMeasure>.Get(u => u.Shortcut == um);
			ArticleUnit conversion = unit == null ? null : DbObject<ArticleUnit>.Get(c => c.ArticleId == Id && c.UnitOfMeasureId == unit.Id);
			return conversion == null ? quantity : quantity * conversion.Ratio;
		}

		public override void Clear() {
			base.Clear();
			_unitOfMeasure = null;
			_priceWorker = null;
		}
	}
}
