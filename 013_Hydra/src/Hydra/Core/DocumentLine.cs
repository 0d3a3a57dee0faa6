/*
 * Maps the columns of a document line to fields and properties. Price and Article wrap stored
 * amounts and ids in objects. Before each save, the line derives its store unit, store quantity
 * and gross value, using the article's unit conversion. The article is read lazily and cached
 * until Clear drops it.
 */
using Hydra.Enova;
using Worm;

namespace Hydra.Core {
	/// <summary>A line of a trade document (table PozycjeDokHan).</summary>
	[DbTable("PozycjeDokHan", Schema = "")]
	public abstract class DocumentLine<TDoc, TLine> : DbObject<TLine>, IEnovaObject
		where TDoc : LinedDocument<TDoc, TLine>, new() where TLine : DocumentLine<TDoc, TLine>, new() {
		private Article _article;

		[DbField("Dokument", FieldFlags.Indexed)]
		public int DocumentId { get; set; }

		/// <summary>The line's identity within its document, which relations point to.</summary>
		[DbField("Ident")]
		public int LineNr { get; set; }

		[DbField("Lp")]
		public int OrdinalNo { get; set; }

		[DbField("Towar", FieldFlags.Indexed)]
		public int ArticleId { get; set; }

		[DbField("Nazwa", 255, FieldFlags.Nullable)]
		public string Name { get; set; }

		[DbField("Opis", 1000, FieldFlags.Nullable)]
		public string Description { get; set; }

		[DbField("IloscValue", 18, 4)]
		public double Quantity { get; set; }

		[DbField("IloscSymbol", 20, FieldFlags.Nullable)]
		public string Um { get; set; }

		[DbField("IloscMagazynuValue", 18, 4)]
		private double _storeQuantity;

		/// <summary>The article's own (store) unit, which the store quantity is in.</summary>
		[DbField("IloscMagazynuSymbol", 20, FieldFlags.Nullable)]
		public string BaseUm { get; set; }

		[DbField("WspolczynnikNum")]
		private int _ratioNumerator = 1;

		[DbField("WspolczynnikDen")]
		private int _ratioDenominator = 1;

		[DbField("CenaValue", 18, 4)]
		private decimal _price;

		[DbField("CenaSymbol", 10, FieldFlags.Nullable)]
		private string _priceSymbol;

		[DbField("Rabat", 18, 4)]
		private decimal _discount;

		[DbField("SumaNetto", 18, 2)]
		public decimal NetValue { get; set; }

		[DbField("SumaVat", 18, 2)]
		public decimal VatValue { get; set; }

		[DbField("SumaBrutto", 18, 2)]
		private decimal _grossValue;

		[DbField("StatusPozycji")]
		private int _status;

		public CurrencyValue Price {
			// Builds a new CurrencyValue on each read, and a null stored symbol becomes the home
			// currency there.
			get => new CurrencyValue(_price, _priceSymbol);
			set {
				// A null price stores zero and a null symbol.
				_price = value?.Amount ?? 0;
				_priceSymbol = value?.Symbol;
			}
		}

		/// <summary>The line's article; setting it fills the name and unit when they are empty.</summary>
		public Article Article {
			// Loaded by ArticleId on first read and cached after that.
			get => _article ?? (_article = DbObject<Article>.Get(ArticleId));
			set {
				_article = value;
				ArticleId = value?.Id ?? ZeroId;
				if (value != null) {
					// Fills only an empty name and unit, so values already set on the line win
					// over the article's.
					Name = Name ?? value.Name;
					Um = Um ?? value.Um;
				}
			}
		}

		protected override void OnBeforeSave(Result result) {
			base.OnBeforeSave(result);
			Article article = Article;
			// The store unit is the article's unit, or the line's own unit when the article is
			// missing.
			BaseUm = article?.Um ?? Um;
			// The ratio is the number of Um units in one article unit. For example, an ArticleUnit
			// ratio of 12 gives 12, so 24 Um becomes 2 store units.
			decimal ratio = article == null ? 1 : article.CalcQuantity(1, Um);
			// A zero ratio would divide by zero, so the quantity is kept as it is.
			_storeQuantity = ratio == 0 ? Quantity : Quantity / (double)ratio;
			// Gross is recomputed from net and VAT on every save.
			_grossValue = NetValue + VatValue;
		}

		public override void Clear() {
			base.Clear();
			// Forgets the cached article, so the next read loads it again from ArticleId.
			_article = null;
		}
	}
}
