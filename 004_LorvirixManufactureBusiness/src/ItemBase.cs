/*
 * Holds the shared data and behaviour of a manufacturing item: persisted fields, lazily loaded
 * links to its article, supplier, store, BOMs and transaction lines, and quantities derived from
 * stock, schedules and work orders. Each related object or set is read once into a private field,
 * and Clear sets those fields back to null so the next read reloads them. Save runs OnBeforeSave
 * validation, then OnAfterSave, which saves loaded substitutes and then marks the default BOM.
 * UpdateItem refreshes shortcut and name from the article or phantom BOM, saves, and only then
 * pushes the new values into BOM lines and BOMs. The Set…Qty methods recompute a stored total with
 * a database aggregate and save it at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Hydra.Core;
using Hydra.Enova;
using Lorvirix.Manufacture.Business.Extensions;
using Worm;
using Worm.Authentication;

namespace Lorvirix.Manufacture.Business
{
    /// <summary>
    /// Indeks, struktury, struktury kalkulacyjne, zapotrzebowanie materiałowe, zlecenia produkcyjne
    /// </summary>
    public abstract class ItemBase<T> : MRPObject<T>, IItem where T : ItemBase<T>, new()
    {
        /// <summary>
        /// Persisted supplier id, read by the SupplierId getter only when ItemUseArticleSupplier is
        /// off; the setter writes it in every case.
        /// </summary>
        [DbField("SupplierId", FieldFlags.Nullable)]
        private int? _supplierId;

        /// <summary>
        /// Cache for DefaultUnitOfMeasure. If the lookup yields null the field stays null and the
        /// next read queries again.
        /// </summary>
        private UnitOfMeasure _defaultUnitOfMeasure;


        /// <summary>
        /// Lazy caches behind the public properties of the same meaning. Each getter fills its
        /// field on first read and keeps it until Clear or a setter replaces it.
        /// </summary>
        private Article _article;
        private Unit _unit;
        private Contractor _supplier;
        private CalculatedBOM _calculatedBom;
        /// <summary>
        /// Internal, so code elsewhere in the assembly can reach the cached default BOM directly
        /// without the lookup in the DefaultBOM getter.
        /// </summary>
        internal BOM _bom;

        private PhantomBOM _phantomBom;

        /// <summary>
        /// Cached result sets, loaded on first access and reused until Clear, so rows added in the
        /// database later stay unseen until then.
        /// </summary>
        private DbSet<PhantomBOM> _phantomBoms;

        private DbSet<BOM> _boms;
        private DbSet<BOMLine> _bomLines;
        private DbSet<CalculatedBOM> _calculatedBoms;
        private DbSet<Manufacture> _manufactures;
        private DbSet<Purchase> _purchases;
        private DbSet<SubstituteItem> _substitutes;
        private DbSet<WorkOrderLine> _workrderLines;
        private DbSet<WorkOrderIssue> _issues;
        private DbSet<PurchaseOrderLine> _purchaseOrderLines;
        private DbSet<SalesOrderLine> _salesorderlines;
        private DbSet<ManufactureScheduleLine> _manufactureScheduleLines;
        private DbSet<PurchaseScheduleLine> _purchaseScheduleLines;
        /// <summary>
        /// Kept apart from _workrderLines because it holds only lines in the Released state.
        /// </summary>
        private DbSet<WorkOrderLine> _releaseWorkrderLines;
        private Store _store;

        /// <summary>
        /// Null means "not computed yet"; StockQty and DefaultStockQty compute once and reuse the
        /// value until Clear resets it.
        /// </summary>
        private decimal? _stockQty;
        private decimal? _defaultStockQty;
        /// <summary>
        /// Types that OnBeforeSave lets through without an ArticleId.
        /// </summary>
        private readonly ItemType[] _withoutArticleAllowedTypes = new[] { ItemType.Phantom, ItemType.Instrumentation };
        /// <summary>
        /// Nazwa w języku obcym
        /// </summary>
        [DbField(250, FieldFlags.Optional)]
        public string ForeignName { get; set; }

        /// <summary>
        /// Rodzaj pozycji w strukturze
        /// </summary>
        [DbField(FieldFlags.Required)]
        public ItemType Type { get; set; }

        /// <summary>
        /// Identyfikator artykułu firmy
        /// </summary>
        [DbField("HMItemID", FieldFlags.Nullable)]
        public int? ArticleId { get; set; }

        /// <summary>
        /// Ilość dni oczekiwania
        /// </summary>
        [DbField(20, 4)]
        public decimal LeadDays { get; set; }

        /// <summary>
        /// Wielkość minimalnego zamówienia
        /// </summary>
        [DbField(20, 4)]
        public decimal MinOrder { get; set; }

        /// <summary>
        /// Identyfikator domyślnej struktury magazynowej
        /// </summary>
        /// <remarks>
        /// Nie należy nigdy używać do ustawiania struktury podrzędnej (używać właściwości DefaultBom)
        /// </remarks>
        [DbField(FieldFlags.Nullable)]
        public int? BOMId { get; set; }

        /// <summary>
        /// Identyfikator domyślnej struktury kalkulacyjnej
        /// </summary>
        /// <remarks>
        /// Nie należy nigdy używać do ustawiania struktury kalkulacyjnej (używać właściwości CalculatedBom)
        /// </remarks>
        [DbField(FieldFlags.Nullable)]
        private int? CalculatedBOMId { get; set; }

        /// <summary>
        /// Główny magazyn dla pozycji
        /// </summary>
        [DbField(FieldFlags.Nullable)]
        public int? StoreId { get; set; }

        /// <summary>
        /// Podstawowa cena
        /// </summary>
        [DbField(20, 4)]
        public decimal BasePrice { get; set; }

        /// <summary>
        /// Domyślny dostawca artykułu
        /// </summary>
        public int? SupplierId
        {
            // With the setting off, the stored field is returned. Otherwise the article's
            // ArticleSupplier rows are ordered by IsDefault descending, so a default row comes
            // first, and its ContractorId is returned, or null when the article has no supplier
            // rows.
            get
            {
                if (!ManufactureModule.Settings.ItemUseArticleSupplier)
                {
                    return _supplierId;
                }
                return DbObject<ArticleSupplier>.Where(ars => ars.ArticleId == ArticleId).OrderByDesc(ars => ars.IsDefault).GetCachedOrGet()?.ContractorId ?? (int?)null;
            }
            // Writes only the backing field; while ItemUseArticleSupplier is on, the getter
            // ignores the value.
            set
            {
                _supplierId = value;
            }
        }


        /// <summary>
        /// ilość ze zleceń produkcyjnych
        /// </summary>
        [DbField("SubWorkOrderQty", 20, 4)]
        public decimal SubManufactureWorkOrderQty { get; set; }

        /// <summary>
        /// ilość w harmonogramie produkcji
        /// </summary>
        [DbField("SubScheduleQty", 20, 4)]
        public decimal SubManufactureScheduleQty { get; set; }

        /// <summary>
        /// ilość na magazynie dla podzespołu
        /// </summary>
        [DbField("AvailableSubQty", 20, 4)]
        public decimal AvailableSubManufactureQty { get; set; }

        /// <summary>
        /// Ilość ze zleceń produkcyjnych
        /// </summary>
        [DbField(22, 6)]
        public decimal WorkOrderQty { get; set; }

        /// <summary>
        /// Ilość wymagana
        /// </summary>
        [DbField(22, 6)]
        public decimal RequiredQty { get; set; }

        /// <summary>
        /// ilość do zakupu
        /// </summary>
        [DbField(22, 6)]
        public decimal PurchaseScheduleQty { get; set; }

        /// <summary>
        /// ilość do zakupu po odjęciu ilości na rozchód
        /// </summary>
        [DbField(22, 6)]
        public decimal PurchaseScheduleToDoQty { get; set; }

        /// <summary>
        /// Domyślna jednostka miary
        /// </summary>
        [DbField(FieldFlags.Optional)]
        public int? DefaultUnitOfMeasureId { get; set; }

        /// <summary>
        /// Domyślna jednostka miary dla pozycji struktury
        /// </summary>
        public UnitOfMeasure DefaultUnitOfMeasure
        {
            get
            {
                // Loaded on first read from DefaultUnitOfMeasureId and cached only when the lookup
                // returns an object.
                return _defaultUnitOfMeasure ?? (_defaultUnitOfMeasure = DbObject<UnitOfMeasure>.Get(DefaultUnitOfMeasureId));
            }
            set
            {
                // Keeps the id column in step with the object; assigning null also clears the id.
                _defaultUnitOfMeasure = value;
                DefaultUnitOfMeasureId = _defaultUnitOfMeasure?.Id;
                OnPropertyChanged("DefaultUnitOfMeasure");
            }
        }

        /// <summary>
        /// Identyfikator jednostki struktury
        /// </summary>
        [DbField(FieldFlags.Nullable)]
        private int? UnitId { get; set; }

        /// <summary>
        /// Obiekt artykułu firmy
        /// </summary>
        public Article Article
        {
            get
            {
                // The article is resolved from ArticleId on first use and cached; most derived
                // values below (prices, stock, limits, Um fallback) go through this object.
                return _article ?? (_article = Article.GetOrCreate(ArticleId));
            }
            set
            {
                // A non-null article also overwrites ArticleId, Shortcut and Name. Null only drops
                // the cache, so the next read reloads the article from the unchanged ArticleId.
                _article = value;

                if (_article != null)
                {
                    ArticleId = _article.Id;
                    Shortcut = _article.Shortcut;
                    Name = _article.Name.ReplaceNullChar();
                    OnPropertyChanged("Shortcut");
                    OnPropertyChanged("Name");
                }
                OnPropertyChanged("Article");
            }
        }

        /// <summary>
        /// Cena bazowa artykułu
        /// </summary>
        public decimal ArticleBasePrice
        {
            get
            {
                // The price definition is looked up by the name set in the settings on every read,
                // with no caching. Zero is returned when no definition has that name.
                var articleBasePriceDef = ManufactureModule.Settings.ArticleBasePriceDef;
                var def = PriceDef.Where(pdef => pdef.Name == articleBasePriceDef).Get();
                return def != null ? (decimal)Article.GetPrice(def).NetValue : decimal.Zero;
            }
        }

        /// <summary>
        /// Cena zakupu artykułu
        /// </summary>
        public decimal ArticlePurchasePrice
        {
            get
            {
                // Same lookup as ArticleBasePrice but with the purchase price definition name from
                // the settings.
                var articlePurchasePriceDef = ManufactureModule.Settings.ArticlePurchasePriceDef;
                var def = PriceDef.Where(pdef => pdef.Name == articlePurchasePriceDef).Get();
                return def != null ? (decimal)Article.GetPrice(def).NetValue : decimal.Zero;
            }
        }

        /// <summary>
        /// Obiekt wyznaczania cen artykułu
        /// </summary>
        public PriceWorkerFactory ArticlePriceWorker
        {
            get
            {
                return Article.PriceWorker;
            }
        }

        /// <summary>
        /// Skrót jednostki miary do konwersji
        /// </summary>
        public string Um
        {
            get
            {
                // The item's own unit of measure wins, with the article's unit as the fallback.
                // The resulting shortcut is what BOM lines, document lines and the sales and
                // purchase quantity conversions use.
                return (DefaultUnitOfMeasure ?? Article.UnitOfMeasure).Shortcut;
            }
        }

        /// <summary>
        /// Stan minimalny pozycji
        /// </summary>
        public double MinStockQty
        {
            get
            {
                return Article.MinStockQuantity;
            }
        }

        /// <summary>
        /// Stan maksymalny pozycji
        /// </summary>
        public double MaxStockQty
        {
            get
            {
                return Article.MaxStockQuantity;
            }
        }

        /// <summary>
        /// Opis rodzaju pozycji struktury
        /// </summary>
        public string ItemTypeName
        {
            get
            {
                // Type values outside the listed cases get the same label as Unused.
                switch (Type)
                {
                case ItemType.Unused:
                    return "Nieużywany";
                case ItemType.Manufacture:
                    return "Produkowany";
                case ItemType.Purchase:
                    return "Kupowany";
                case ItemType.Phantom:
                    return "Fantom";
                case ItemType.Instrumentation:
                    return "Oprzyrządowanie";
                }
                return "Nieużywany";
            }
        }

        /// <summary>
        /// Rodzaj pozycji struktury degenerowane do uproszczonej postaci
        /// takiej, aby była zgodna z tym co proponuje PDM
        /// </summary>
        public ItemKind ItemKind
        {
            get
            {
                // Maps the five-way Type onto ItemKind. Manufacture becomes Product and Purchase
                // becomes Component; Unused and any unlisted value become Unused.
                switch (Type)
                {
                case ItemType.Manufacture:
                    return ItemKind.Product;
                case ItemType.Purchase:
                    return ItemKind.Component;
                case ItemType.Phantom:
                    return ItemKind.Phantom;
                case ItemType.Instrumentation:
                    return ItemKind.Instrumentation;
                }
                return ItemKind.Unused;
            }
        }

        /// <summary>
        /// Kod i nazwa jednostki struktury
        /// </summary>
        public Unit BusinessUnit
        {
            get
            {
                // Loaded from the private UnitId on first read and cached.
                return _unit ?? (_unit = Unit.Get(UnitId));
            }
            set
            {
                // Null writes DbObject.NullId into UnitId, so the stored link is cleared as well.
                _unit = value;
                if (_unit != null)
                {
                    _unit = value;
                    UnitId = _unit.Id;
                }
                else
                {
                    UnitId = DbObject.NullId;
                }
            }
        }

        /// <summary>
        /// Domyślny dostawca artykułu
        /// </summary>
        public Contractor Supplier
        {
            // Goes through the SupplierId setter, so it updates the stored id even when the getter
            // reads suppliers from the article.
            set
            {
                _supplier = value;
                SupplierId = _supplier?.Id ?? DbObject.NullId;
            }
            get
            {
                // With the setting off, the contractor is resolved from SupplierId and cached.
                // With it on, the article's supplier is read on every call and never cached.
                if (!ManufactureModule.Settings.ItemUseArticleSupplier)
                {
                    return _supplier ?? (_supplier = Contractor.GetOrCreate(SupplierId));
                }
                var supplier = Article.Supplier;

                return supplier?.Contractor;
            }
        }

        /// <summary>
        /// Domyślna Struktura kalkulacyjna
        /// </summary>
        public CalculatedBOM DefaultCalculatedBom
        {
            set
            {
                // Keeps the private CalculatedBOMId in step; null stores DbObject.NullId.
                _calculatedBom = value;
                CalculatedBOMId = _calculatedBom?.Id ?? DbObject.NullId;
            }
            get
            {
                // An explicit CalculatedBOMId wins. Otherwise the first loaded calculated BOM is
                // taken, or null when there are none; a null result is not kept, so the next read
                // tries again.
                if (_calculatedBom == null)
                {
                    if (CalculatedBOMId != DbObject.NullId)
                    {
                        _calculatedBom = CalculatedBOM.GetOrCreate(CalculatedBOMId);
                    }
                    else
                    {
                        _calculatedBom = CalculatedBoms.Any() ? CalculatedBoms.FirstOrDefault() : null;
                    }
                }

                return _calculatedBom;

            }
        }

        /// <summary>
        /// Domyślny Bom
        /// </summary>
        public BOM DefaultBOM
        {
            set
            {
                // Writes BOMId, which PhantomBOM also uses, so setting one default replaces the
                // other's id.
                _bom = value;
                BOMId = _bom?.Id ?? DbObject.NullId;
            }
            get
            {
                // Order of choice: cached object, then the BOM whose id is BOMId, then the first
                // BOM of type BaseBOM. A fallback pick is written back to BOMId, so it is stored
                // on the next save. Example: BOMId points to nothing and BOMs starts with id 12,
                // so _bom becomes BOM 12 and BOMId becomes 12.
                if (_bom != null)
                {
                    return _bom;
                }
                _bom = DbObject<BOM>.Get(BOMId) ?? BOMs.FirstOrDefault();

                if (_bom != null)
                {
                    if (BOMId != _bom.Id)
                    {
                        BOMId = _bom.Id;
                    }
                }
                return _bom;
            }
        }

        /// <summary>
        /// Domyślny Phantom Bom
        /// </summary>
        public PhantomBOM PhantomBOM
        {
            set
            {
                // Shares BOMId with DefaultBOM; for phantom items this column holds the phantom
                // BOM's id.
                _phantomBom = value;
                BOMId = _phantomBom?.Id ?? DbObject.NullId;
            }
            get
            {
                // With BOMId set, it is resolved through GetOrCreate. Otherwise the first phantom
                // BOM is used, or a new unsaved PhantomBOM, so the else branch never yields null.
                if (_phantomBom == null)
                {
                    if (BOMId != null)
                    {
                        _phantomBom = DbObject<PhantomBOM>.GetOrCreate(BOMId);
                    }
                    else
                    {
                        _phantomBom = PhantomBOMs.Any() ? PhantomBOMs.FirstOrDefault() : new PhantomBOM();
                    }
                }

                return _phantomBom;
            }
        }

        /// <summary>
        /// Wskazuje czy Item posiada jakieś BOM'y
        /// </summary>
        public bool ExistsBOM
        {
            get
            {
                // Queries the database on every read and counts only BaseBOM rows, without
                // touching the cached BOMs set.
                return DbObject<BOM>.Where(b => b.ItemId == Id && b.Type == BOMType.BaseBOM).Any();
            }
        }

        /// <summary>
        /// Mapa produktu/indeksu
        /// </summary>
        public DbSet<PhantomBOM> PhantomBOMs
        {
            get
            {
                // Each BOM collection is loaded through BOMBase.Load for one BOMType, so the three
                // sets below never mix types.
                return _phantomBoms ?? (_phantomBoms = BOMBase<PhantomBOM>.Load(this, BOMType.PhantomBOM));
            }
        }

        /// <summary>
        /// Struktury produktu/indeksu
        /// </summary>
        public DbSet<BOM> BOMs
        {
            get
            {
                return _boms ?? (_boms = BOMBase<BOM>.Load(this, BOMType.BaseBOM));
            }
        }

        /// <summary>
        /// Składniki struktur produktu/indeksu
        /// </summary>
        public DbSet<BOMLine> BomLines
        {
            get
            {
                // Lines of any BOM that use this item as a component, routing lines excluded.
                // OnBeforeDelete relies on this to block deleting an item that is still in use.
                return _bomLines ?? (_bomLines = DbObject<BOMLine>.Where(bl => bl.ItemId == Id && bl.Type != BOMLineType.RoutingLine).Load());
            }
        }

        /// <summary>
        /// Struktury kalkulacyjne produktu/indeksu
        /// </summary>
        public DbSet<CalculatedBOM> CalculatedBoms
        {
            get
            {
                return _calculatedBoms ?? (_calculatedBoms = BOMBase<CalculatedBOM>.Load(this, BOMType.CalculatedBOM));
            }
        }

        /// <summary>
        /// Produkcja danego indeksu jako Produkt dla innego indeksu
        /// </summary>
        public DbSet<Manufacture> Manufactures
        {
            get
            {
                return _manufactures ?? (_manufactures = Manufacture.Load(this));
            }
        }

        /// <summary>
        /// Pozycje zapotrzebowania dla indeksu
        /// </summary>
        public DbSet<Purchase> Purchases
        {
            get
            {
                return _purchases ?? (_purchases = Purchase.Load(this));
            }
        }

        /// <summary>
        /// Zamienniki dla pozycji struktury
        /// </summary>
        public DbSet<SubstituteItem> Substitutes
        {
            get
            {
                return _substitutes ?? (_substitutes = SubstituteItem.Load(this));
            }
        }

        /// <summary>
        /// Pozycje zleceń produkcyjnych indeksu
        /// </summary>
        public DbSet<WorkOrderLine> WorkOrderLines
        {
            get
            {
                return _workrderLines ?? (_workrderLines = WorkOrderLine.Load(this));
            }
        }

        /// <summary>
        /// Dane o rozliczenia wydania/przyjęcia do/ze zlecenia produkcyjnego
        /// </summary>
        public DbSet<WorkOrderIssue> Issues
        {
            get
            {
                return _issues ?? (_issues = WorkOrderIssue.Load(this));
            }
        }

        /// <summary>
        /// Pozycje zamówień do dostawcy
        /// </summary>
        public DbSet<PurchaseOrderLine> PurchaseOrderLines
        {
            get
            {
                // Loaded through the article rather than the item, so lines of every item sharing
                // this article are included.
                return _purchaseOrderLines ?? (_purchaseOrderLines = PurchaseOrderLine.Load(Article));
            }
        }

        /// <summary>
        /// Pozycje zamówień klienta
        /// </summary>
        public DbSet<SalesOrderLine> SalesOrderLines
        {
            get
            {
                // Filtered by ArticleId, like PurchaseOrderLines, so matching is by article and
                // not by item.
                return _salesorderlines ?? (_salesorderlines = DbObject<SalesOrderLine>.Where(line => line.ArticleId == ArticleId).Load());
            }
        }

        /// <summary>
        /// Wszystkie zam. klienta powiązane z indeksem
        /// </summary>
        public decimal SalesOrderQty
        {
            get
            {
                decimal totalQty = Convert.ToDecimal(SalesOrderLines.Sum(line => line.ToDoQty));
                return Article.CalcQuantity(totalQty, Um);
            }
        }

        /// <summary>
        /// Pozycje harmonogramu produkcji indeksu
        /// </summary>
        public DbSet<ManufactureScheduleLine> ManufactureScheduleLines
        {
            get
            {
                // Only lines of the master schedule flagged IsDefault are used. Without a default
                // schedule an empty set is cached until Clear.
                if (_manufactureScheduleLines == null)
                {
                    _manufactureScheduleLines = new DbSet<ManufactureScheduleLine>();
                    var defaultSchedule = DbObject<MasterSchedule>.Where(mps => mps.IsDefault).Get();
                    if (defaultSchedule != null)
                    {
                        foreach (var line in defaultSchedule.ManufactureLines.Where(mrp => mrp.ItemId == Id))
                        {
                            _manufactureScheduleLines.Add(line);
                        }
                    }
                }
                return _manufactureScheduleLines;
            }
        }

        /// <summary>
        /// Ilość w harmonogramie produkcji
        /// </summary>
        public decimal ManufactureScheduleQty
        {
            get
            {
                if (!ManufactureScheduleLines.Any())
                {
                    return decimal.Zero;
                }

                // Each line adds its remaining quantity, clamped at zero. Example: plan 10 with 4
                // completed adds 6; plan 5 with 7 completed adds 0; the total is 6.
                decimal result = ManufactureScheduleLines.Sum(ms => ms.PlanQty - ms.CompletedQty > decimal.Zero ? ms.PlanQty - ms.CompletedQty : decimal.Zero);
                return result;
            }
        }

        /// <summary>
        /// Pozycje harmonogramu zakupu indeksu
        /// </summary>
        protected DbSet<PurchaseScheduleLine> PurchaseScheduleLines
        {
            get
            {
                // Same build as ManufactureScheduleLines, but from the default schedule's purchase
                // lines.
                if (_purchaseScheduleLines == null)
                {
                    _purchaseScheduleLines = new DbSet<PurchaseScheduleLine>();
                    var defaultSchedule = DbObject<MasterSchedule>.Where(mps => mps.IsDefault).Get();
                    if (defaultSchedule != null)
                    {
                        foreach (var line in defaultSchedule.PurchaseLines.Where(mrp => mrp.ItemId == Id))
                        {
                            _purchaseScheduleLines.Add(line);
                        }
                    }
                }
                return _purchaseScheduleLines;
            }
        }

        /// <summary>
        /// Ilośc zamówiona u dostawcy
        /// </summary>
        public decimal PurchaseOrderQty
        {
            get
            {
                decimal totalQty = Convert.ToDecimal(PurchaseOrderLines.Sum(line => line.ToDoQty));
                return Article.CalcQuantity(totalQty, Um);
            }
        }

        /// <summary>
        /// Dane o zleceniach produkcyjnych zwolnionych dla indeksu
        /// </summary>
        public DbSet<WorkOrderLine> ReleaseWorkOrderLines
        {
            get
            {
                // Loaded with the Released state filter, apart from the unfiltered WorkOrderLines.
                return _releaseWorkrderLines ?? (_releaseWorkrderLines = WorkOrderLine.Load(this, WorkOrderState.Released));
            }
        }
        
        /// <summary>
        /// Domyślny magazyn dla danego indeksu
        /// </summary>
        public Store Store
        {
            get
            {
                // Reading Store can change StoreId: SetStore fills an empty StoreId from the
                // configured default stores.
                if (_store == null)
                {
                    SetStore();
                }
                return _store;
            }
            set
            {
                // Null stores DbObject.ZeroId rather than null, so StoreId.HasValue stays true and
                // SetStore does not choose a default afterwards.
                _store = value;
                StoreId = _store?.Id ?? DbObject.ZeroId;
            }
        }

        /// <summary>
        /// Dostępna ilość indeksu
        /// </summary>
        public decimal StockQty
        {
            get
            {
                // Computed once through GetStock(), which covers all stores, and cached.
                if (!_stockQty.HasValue)
                {
                    _stockQty = GetStock();
                }
                return _stockQty.Value;
            }
        }

        /// <summary>
        /// Not cached; each read runs the aggregate queries in GetNotIssuedStoreQty across all
        /// stores.
        /// </summary>
        public double NotIssuedStockQty
        {
            get { return GetNotIssuedStoreQty((int?)null); }
        }



        /// <summary>
        /// Dostępna ilość indeksu dla domyślnych magazynów (ustawienia)
        /// </summary>
        public decimal DefaultStockQty
        {
            get
            {
                if (!_defaultStockQty.HasValue)
                {
                    // Manufacture items use the product stores from the settings; every other type
                    // uses the component stores.
                    var stores = Type == ItemType.Manufacture ? ManufactureModule.Settings.ProductStores : ManufactureModule.Settings.ComponentStores;
                    _defaultStockQty = GetStock(stores);
                }
                return _defaultStockQty.Value;
            }
        }


        #region --- Overridden ---

        /// <summary>
        /// Zapisuje element bez dodatkowych informacji do logu
        /// </summary>
        public override Result SaveTemporary()
        {
            // SetStore runs first so an item saved as temporary already carries a default StoreId.
            SetStore();
            return base.SaveTemporary();
        }

        /// <summary>
        /// Czyści właściwości
        /// </summary>
        public override void Clear()
        {
            // The base state is cleared first, then each cache below. Every reset field reloads
            // lazily on its next read, so a new lazy field should be reset here too.
            base.Clear();
            _bom = null;
            _phantomBom = null;
            _boms = null;
            _calculatedBom = null;
            _calculatedBoms = null;
            _substitutes = null;
            _purchases = null;
            _manufactures = null;
            _workrderLines = null;
            _purchaseOrderLines = null;
            _issues = null;
            _article = null;
            _store = null;
            _phantomBoms = null;
            _purchaseScheduleLines = null;
            _manufactureScheduleLines = null;
            _releaseWorkrderLines = null;
            _salesorderlines = null;
            _supplier = null;
            _defaultStockQty = null;
            _stockQty = null;
        }
        #endregion

        #region --- Methods ---

        /// <summary>
        /// Aktualizuje dane indeksu
        /// </summary>
        public Result UpdateItem()
        {
            // Defaults: BOM shortcuts are left alone, while BOM names and BOM line shortcuts and
            // names are refreshed.
            return UpdateItem(false, true, true, true);
        }

        /// <summary>
        /// Aktualizuje dane indeksu
        /// </summary>
        public Result UpdateItem(bool bomShortcut, bool bomName, bool bomLineShortcut, bool bomLineName)
        {
            Result result = new Result();

            // The old values are taken before the refresh so that BOMs and BOM lines still holding
            // them can be matched afterwards.
            string currentName = Name;
            string currentShorcut = Shortcut;

            // Non-phantom items take their data from the article. Phantom items copy shortcut and
            // name from their phantom BOM.
            if (Type != ItemType.Phantom)
            {
                UpdateItem(Article);
            }
            else
            {
                Shortcut = PhantomBOM.Shortcut;
                Name = PhantomBOM.Name;
            }

            // Changes cascade only after the item itself saves; BOM lines are updated before BOMs,
            // and all messages go into the same result.
            result += Save();
            if (result.Succeed)
            {
                result.AddInfo("Zaktualizowano dane indeksu " + Shortcut);
                UpdateBomLines(currentName, bomLineShortcut, bomLineName, result);
                UpdateBom(currentShorcut, currentName, bomShortcut, bomName, result);
            }
            return result;
        }
        
        private void UpdateItem(Article article)
        {
            // The article is reloaded first. If it comes back as new, no stored article exists, so
            // the item keeps its current data.
            article.Reload(true);
            if (article.IsNew)
            {
                return;
            }
            Shortcut = article.Shortcut;
            Name = article.Name.ReplaceNullChar();
            // Goes through the Supplier setter, so SupplierId is written even when null.
            Supplier = article.Supplier?.Contractor;
        }

        private void UpdateBomLines(string oldName, bool updateShortcut, bool updateName, Result result)
        {
            // Loaded straight from the database rather than from the BomLines cache. Routing lines
            // and lines whose BOMId is DbObject.ZeroId are skipped.
            var lines = DbObject<BOMLine>.Where(bl => bl.Type != BOMLineType.RoutingLine && bl.BOMId != DbObject.ZeroId && bl.ItemId == Id).Load();
            foreach (var line in lines)
            {
                if (updateShortcut)
                {
                    line.Shortcut = Shortcut;
                }
                if (updateName)
                {
                    line.Name = Name;
                }
                // Um is copied whatever the flags say, so a unit change always reaches the BOM
                // lines.
                line.Um = Um;

                // The description is replaced only when it exactly equals the old item name, so
                // hand-written descriptions are kept.
                if (line.Description != null && line.Description.Equals(oldName))
                {
                    line.Description = Name;
                }
                // Only changed lines are saved, and each save result is merged, including failed
                // ones.
                if (line.IsChanged)
                {
                    var lineSaveResult = line.Save();

                    if (lineSaveResult.Succeed)
                    {
                        lineSaveResult.AddInfo("Zaktualizowano dane indeksu " + Shortcut + " w strukturze " + line.BaseBom.Shortcut);
                    }
                    result += lineSaveResult;
                }
            }
        }

        private void UpdateBom(string oldShorcut, string oldName, bool updateShortuct, bool updateName, Result result)
        {
            // A BOM qualifies when shortcut updating is on and its shortcut equals the old one, or
            // name updating is on and its name equals the old one. With the UpdateItem() defaults,
            // only BOMs named like the old item name are touched.
            var boms = BOMs.Where(b => (updateShortuct && b.Shortcut == oldShorcut) || (updateName && b.Name == oldName));
            foreach (var bom in boms)
            {
                if (updateName)
                {
                    bom.Name = Name;
                }
                if (updateShortuct)
                {
                    bom.Shortcut = Shortcut;
                }
                // Unchanged BOMs are not saved; after a successful save an info line goes into the
                // shared result.
                if (bom.IsChanged)
                {
                    var bomSaveResult = bom.Save();
                    if (bomSaveResult.Succeed)
                    {
                        result.AddInfo("Zaktualizowano dane struktury " + bom.Shortcut);
                    }
                }
            }
        }

        /// <summary>
        /// Aktualizuje pole całkowitej ilości produkowanej WorkOrderQty ze zwolnionych zleceń produkcyjnych
        /// </summary>
        public Result SetWorkOrderQty()
        {
            // Sums the remaining quantity of released lines for this item that still have some
            // left; the database null function turns an empty sum into zero. Example: lines (plan
            // 10, done 3) and (5, 5) give 7.
            WorkOrderQty = DbObject<WorkOrderLine>.Where(line => line.WorkOrderState == WorkOrderState.Released && line.ItemId == Id && line.PlanQty - line.CompletedQty > decimal.Zero)
                .GetScalar<decimal>(Provider.IsNullFunction + "(SUM(PlanQty-CompletedQty),0)");
            var result = Save();
            if (result.Succeed)
            {
                result.AddInfo($"Całkowita ilość produkowana indeksu {Shortcut} wynosi: {WorkOrderQty:n4}");
            }
            return result;
        }

        /// <summary>
        /// Aktualizuje pole calkowitej ilość wymaganej RequiredQty na pozycjach zapotrzebowania i w indeuksie
        /// </summary>
        public Result SetRequiredQty()
        {
            // Total of RequiredQty over every purchase requirement row of this item, zero when
            // there are none, then saved.
            RequiredQty = Purchase.Where(p => p.ItemId == Id).GetScalar<decimal>(Provider.IsNullFunction + "(SUM(RequiredQty),0)");
            var result = Save();
            if (result.Succeed)
            {
                result.AddInfo($"Calkowita ilość wymagana do produkcji indeksu {Shortcut} wynosi: {RequiredQty:n4}");
            }
            return result;
        }

        /// <summary>
        /// Aktualizuje pole calkowitej ilość harmonogramu zakupu
        /// </summary>
        public Result SetPurchaseScheduleQty()
        {
            // The schedule lines come from the cached default-schedule set, so without a default
            // schedule this total is zero.
            PurchaseScheduleQty = PurchaseScheduleLines.Sum(line => line.PlanQty);

            var defaultSchedule = DbObject<MasterSchedule>.Where(ms => ms.IsDefault).Get();
            if (defaultSchedule != null)
            {
                var dateFrom = defaultSchedule.StartDate;
                var dateTo = defaultSchedule.EndDate;

                // Subtracts issue plus scrap quantity of Input issues dated inside the default
                // schedule's window, clamped at zero. Example: plan 100 with 30 issued gives 70;
                // with 120 issued it gives 0.
                decimal issueScheduleQty = DbObject<WorkOrderIssue>.Where(issue => issue.Input && issue.ItemId == Id && issue.IssueDate >= dateFrom && issue.IssueDate <= dateTo)
                    .GetScalar<decimal>(Provider.IsNullFunction + "(SUM(IssueQty+IssueScrapQty),0)");

                PurchaseScheduleToDoQty = PurchaseScheduleQty - issueScheduleQty > decimal.Zero ? PurchaseScheduleQty - issueScheduleQty : decimal.Zero;
            }
            else
            {
                PurchaseScheduleToDoQty = PurchaseScheduleQty;
            }

            var result = Save();
            if (result.Succeed)
            {
                result.AddInfo($"Całkowita ilość zgrubna wymagana do produkcji indeksu {Shortcut} wynosi: {PurchaseScheduleQty:n4}");
            }
            return result;
        }

        /// <summary>
        /// Wyznacza dostępną ilość indeksu
        /// </summary>
        public decimal GetStock()
        {
            // Available article stock in all stores plus the not-issued quantity; the sum is
            // worked out as double and then cast to decimal.
            return (decimal)(Article.GetStock().Available + NotIssuedStockQty);
        }

        /// <summary>
        /// Wyznacza dostępną ilość indeksu dla pojedynczego magazynu
        /// </summary>
        public decimal GetStock(Store store)
        {
            // The store must not be null, since its Id is read directly.
            var result = Article.GetStock(store).Available;
            var notIssued = GetNotIssuedStoreQty(store.Id);
            return (decimal)(result + notIssued);
        }

        /// <summary>
        /// Wyznacza dostępną ilość indeksu dla wzkazanych magazynów
        /// </summary>
        private decimal GetStock(DbSet<Store> stores)
        {
            // The not-issued part is filtered by the ids of the given stores, matching the article
            // stock query.
            var result = Article.GetStock(stores).Available;
            var notIssued = GetNotIssuedStoreQty(stores.Select(s => s.Id));
            return (decimal)(result + notIssued);
        }

        /// <summary>
        /// [HmDocumentLine SaveChanged]
        /// Wyznacza ilość indeksu nie zarchiwizowanych z powodu braku powiązania z pozycją dokumentu
        /// </summary>
        public double GetNotIssuedStoreQty(int? storeId = null)
        {
            // A single id becomes a one-element array; no id passes null, which means no store
            // filter.
            return GetNotIssuedStoreQty(storeId.HasValue ? new[] { storeId.Value } : null);
        }

        /// <summary>
        /// [HmDocumentLine SaveChanged]
        /// Wyznacza ilość indeksu nie zarchiwizowanych z powodu braku powiązania z pozycją dokumentu dla magazynu
        /// </summary>
        public double GetNotIssuedStoreQty(IEnumerable<int> storesIds = null)
        {
            // Counts warehouse document lines of this article that have ForeignId DbObject.ZeroId
            // and kind MG, like the lines CreateHmDocumentLine builds.
            var lines = DbObject<HmDocumentLine>.Where(line => line.ForeignId == DbObject.ZeroId && line.DocumentKind == HMDocumentKind.MG && line.ArticleId == ArticleId);
            if (storesIds != null)
            {
                lines.And().WhereIn(line => line.StoreId, storesIds);
            }

            var qty = lines.GetScalar<double>(Provider.IsNullFunction + "(SUM(Quantity),0)");
            // With the setting off, only the document lines count.
            if (!ManufactureModule.Settings.StockQtyUseIssueWithoutDocument)
            {
                return qty;
            }
            // Adds work order issues of the same article that have no store document. Issues with
            // ItemInput equal to 0 add their quantity and the rest subtract it. Example: an issue
            // of 5 with ItemInput 0 and an issue of 2 with ItemInput set give 3.
            var withoutDocumentIssues = DbObject<WorkOrderIssue>.Where(iss => iss.Item.ArticleId == ArticleId && iss.StoreDocumentId == DbObject.ZeroId);
            if (storesIds != null)
            {
                withoutDocumentIssues.And().WhereIn(line => line.StoreId, storesIds);
            }
            double issueQty = withoutDocumentIssues.GetScalar<double>(Provider.IsNullFunction + "(SUM(IssueQty * CASE WHEN ItemInput = 0 THEN 1 ELSE -1 END),0)");
            return qty + issueQty;
        }

        #region --- Methods like Lambdas ---

        /// <summary>
        /// Réczna zmiana typu na Produkowany
        /// </summary>
        public Result SetItemAsManufacture()
        {
            // Type changes in memory before the save, so after a failed save the object still
            // holds the new type. The three methods below work the same way.
            Type = ItemType.Manufacture;
            Result result = Save();
            if (result.Succeed)
            {
                result.AddInfo("Ustawiono Indeks " + Shortcut + " jako Produkowany");
            }
            return result;
        }

        /// <summary>
        /// Réczna zmiana typu na Kupowany
        /// </summary>
        public Result SetItemAsPurchase()
        {
            Type = ItemType.Purchase;
            Result result = Save();
            if (result.Succeed)
            {
                result.AddInfo("Ustawiono Indeks " + Shortcut + " jako Kupowany");
            }
            return result;
        }

        /// <summary>
        /// Réczna zmiana typu na Fantom
        /// </summary>
        public Result SetItemAsPhantom()
        {
            Type = ItemType.Phantom;
            Result result = Save();
            if (result.Succeed)
            {
                result.AddInfo("Ustawiono Indeks " + Shortcut + " jako Fantom");
            }
            return result;
        }

        /// <summary>
        /// Réczna zmiana typu na Nieuzywany
        /// </summary>
        public Result SetItemAsUnused()
        {
            Type = ItemType.Unused;
            Result result = Save();
            if (result.Succeed)
            {
                result.AddInfo("Ustawiono Indeks " + Shortcut + " jako Nieużywany");
            }
            return result;
        }

        /// <summary>
        /// Sprawdza czy istnieje objekt o takim scutcucie lub artykule
        /// </summary>
        static bool ExistsItem(IItem item)
        {
            // Excludes the item's own Id, so saving an existing item does not clash with itself.
            // Only the shortcut is compared; OnBeforeSave uses this check.
            return DbObject<T>.Where(m => m.Shortcut == item.Shortcut && m.Id != item.Id).Any();
        }

        /// <summary>
        /// Sprawdza czy istnieje objekt o takim scutcucie lub artykule
        /// </summary>
        public static bool ExistsItem(string shortcut)
        {
            // Exact shortcut match over every item type.
            return DbObject<T>.Where(m => m.Shortcut == shortcut).Any();
        }

        /// <summary>
        /// Sprawdza czy istnieje objekt o takim artykule
        /// </summary>
        public static bool ExistsItem(int articleId)
        {
            return DbObject<T>.Where(m => m.ArticleId == articleId).Any();
        }

        /// <summary>
        /// Sprawdza czy istnieje objekt o takim indeksie i skrócie artykułu
        /// </summary>
        public static bool ExistsItem(int articleId, string shortcut)
        {
            // Phantom items are left out of this match.
            return DbObject<T>.Where(m => m.ArticleId == articleId && m.Shortcut == shortcut && m.Type != ItemType.Phantom).Any();
        }

        /// <summary>
        /// Sprawdza czy pozycja ma dany zamiennik
        /// </summary>
        public bool ExistsSubstitute(int substituteItemId)
        {
            // Uses the cached Substitutes set, so unsaved substitutes added to it count too.
            return Substitutes.Any(a => a.SubstituteItemId == substituteItemId);
        }

        /// <summary>
        /// Sprawdza czy pozycja ma dany zamiennik
        /// </summary>
        public static bool ExistsSubstituteItem(int itemId, int substituteItemId)
        {
            // Queries the database directly, without loading any item.
            return DbObject<SubstituteItem>.Where(a => a.SubstituteItemId == substituteItemId && a.ItemId == itemId).Any();
        }

        /// <summary>
        /// Pobiera pozycje ze struktury, któ©re stanowią pozycje fantomowe
        /// </summary>
        /// <param name="item">Obiekt indeksu/produktu</param>
        public static IEnumerable<BOMLine> GetPhantomLines(Item item)
        {
            // A lazy recursive walk of the default BOM. Issue lines are yielded, phantom lines are
            // replaced by the lines of their own item's default BOM, and other line types are
            // skipped. Example: X as an issue line plus phantom P whose BOM holds Y and Z yields
            // X, Y, Z.
            BOM defBom = item.DefaultBOM;
            if (defBom == null)
            {
                yield break;
            }
            foreach (BOMLine line in defBom.Lines)
            {
                switch (line.Type)
                {
                case BOMLineType.IssueLine:
                    yield return line;
                    break;
                case BOMLineType.PhantomLine:
                    foreach (var child in GetPhantomLines(line.Item))
                    {
                        yield return child;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Ustawia wszystkie parametry "Domyślne" na wskazane dla kolekcji indeksów
        /// </summary>
        public Result SetDefaultParameters(IEnumerable objects, Store defaultStore)
        {
            Result result = new Result();

            // Each element is cast to Item, so any other element makes Cast throw. Every item gets
            // the store and is saved, and the save results are added up; the instance this runs on
            // is not used.
            foreach (Item item in objects.Cast<Item>())
            {
                item.Store = defaultStore;
                result += item.Save();
            }

            return result;
        }

        /// <summary>
        /// Tworzy pozycję dokumentu magazynowego powiązaną z danym indeksem/produktem
        /// </summary>
        /// <param name="store">Magazyn</param>
        /// <param name="quantity">Ilość</param>
        public HmDocumentLine CreateHmDocumentLine(IStore store, double quantity)
        {
            // A warehouse line cannot exist without an article, so a missing ArticleId throws
            // before anything is built.
            if (!ArticleId.HasValue)
            {
                throw new ArgumentNullException(nameof(ArticleId));
            }

            // The line is built but not saved here. ForeignId DbObject.ZeroId marks it as
            // unlinked, which is the set GetNotIssuedStoreQty counts.
            return new HmDocumentLine
            {
                Shortcut = Shortcut.ReplaceNullChar(),
                ArticleId = ArticleId.Value,
                ForeignId = DbObject.ZeroId,
                Um = Um,
                Description = Name.ReplaceNullChar(),
                StoreId = store?.Id ?? DbObject.ZeroId,
                Quantity = quantity
            };
        }
        #endregion
        #endregion

        #region --- Internal & Private & Protected Methods ---

        /// <summary>
        /// Ładuje obiekt do właściwości
        /// </summary>
        public override Result Load(IDbObjectCommand selector)
        {
            // After the base load, a blank shortcut or name is filled from the article, so items
            // stored without them still show text.
            var result = base.Load(selector);
            if (string.IsNullOrEmpty(Shortcut))
            {
                Shortcut = Article.Shortcut;
            }
            if (string.IsNullOrEmpty(Name))
            {
                Name = Article.Name;
            }
            return result;
        }

        /// <summary>
        /// Ustawia domyślny magazyn
        /// </summary>
        private void SetStore()
        {
            //Ustawienie domyślnego magazynu dla danego indeksu
            if (!StoreId.HasValue)
            {
                // Runs only when StoreId is empty and takes the first configured store for the
                // type. In every case _store is then resolved from the current StoreId.
                var stores = Type == ItemType.Manufacture ? ManufactureModule.Settings.ProductStores : ManufactureModule.Settings.ComponentStores;
                if (stores != null && stores.Any())
                {
                    var store = stores.FirstOrDefault();
                    if (store != null)
                    {
                        StoreId = store.Id;
                    }
                }
            }
            _store = Store.GetOrCreate(StoreId);
        }

        protected override void OnBeforeSave(Result result)
        {
            // Temporary saves skip every check and default below.
            if (IsTemp)
            {
                return;
            }
            // An error is recorded but the defaults below still run, so all messages appear
            // together.
            if (!ArticleId.HasValue && !_withoutArticleAllowedTypes.Contains(Type))
            {
                result.AddError("Indeks " + Shortcut + " nie posiada przypisanego artykułu!");
            }

            // Blanks are filled before the duplicate check so that the shortcut taken from the
            // article is the one checked.
            if (string.IsNullOrEmpty(Shortcut))
            {
                Shortcut = Article.Shortcut;
            }
            if (string.IsNullOrEmpty(Name))
            {
                Name = Article.Name.ReplaceNullChar();
            }
            if (!string.IsNullOrEmpty(Shortcut))
            {
                // A purchased item that has BOMs only gets a warning, so the save still goes
                // ahead.
                if (Type == ItemType.Purchase && BOMs.Any())
                {
                    result.AddWarning("Indeks Kupowany " + Shortcut + " posiada zdefiniowane Struktury!");
                }

                if (ExistsItem(this))
                {
                    result.AddError("Indeks o kodzie " + Shortcut + " już istnieje!");
                }
            }
        }

        protected override void OnAfterSave(Result result)
        {
            // Substitutes are saved only if they were loaded. ItemId is set first so that they
            // point to the id of a just-inserted item.
            if (_substitutes != null)
            {
                _substitutes.ForEach(a => a.ItemId = Id);
                result.Append(_substitutes.Save());
            }

            base.OnAfterSave(result);

            // Runs after the base hook, when the item has its saved Id for the BOM lookups.
            SetDefaultBom();
        }

        private void SetDefaultBom()
        {
            // Acts only when the chosen default BOM is stored and not yet flagged. The flag is
            // cleared on the other BOMs first, then set on this one, so at most one BOM carries
            // it.
            var defaultBom = DefaultBOM;
            if (defaultBom != null && defaultBom.Id != DbObject.ZeroId && !defaultBom.DefaultBOM)
            {
                foreach (var bom in BOMs.Where(b => b.Id != defaultBom.Id && b.DefaultBOM))
                {
                    bom.DefaultBOM = false;
                    bom.QuickSave();
                }
                defaultBom.DefaultBOM = true;
                defaultBom.QuickSave();
            }
        }

        /// <summary>
        /// Every blocking link adds its own error, so one attempt reports all the reasons. Work
        /// order lines block only Manufacture items.
        /// </summary>
        protected override void OnBeforeDelete(Result result)
        {
            // Sprawdza czy jest to nowy indeks, lub nie ma uprawnień do Zapis/Odczyt wszystkich elementów
            if (IsNew || _suppressValidation)
            {
                return;
            }
            if (BOMs.Any())
            {
                result.AddError("Indeks " + Shortcut + " posiada zdefiniowane struktury!");
            }
            if (CalculatedBoms.Any())
            {
                result.AddError("Indeks " + Shortcut + " posiada zdefiniowane struktury kalkulacyjne!");
            }
            if (Manufactures.Any())
            {
                result.AddError("Indeks " + Shortcut + " istnieje w planie produkcji!");
            }
            if (Purchases.Any())
            {
                result.AddError("Indeks " + Shortcut + " istnieje w zapotrzebowaniu materiałowym!");
            }
            if (Type == ItemType.Manufacture && WorkOrderLines.Any())
            {
                result.AddError("Produkt " + Shortcut + " istnieje w Zleceniach Produkcyjnych!");
            }
            if (Issues.Any())
            {
                result.AddError("Indeks " + Shortcut + " istnieje w rozliczeniach Zleceń!");
            }
            if (BomLines.Any())
            {
                result.AddError($"Indeks {Shortcut} występuje jako składnik struktury: {String.Join(", ", BomLines.Select(bl => bl.Shortcut))}");
            }
        }

        protected void NotifyItemChanged()
        {
            // The cache entry is removed before the change event, so listeners that re-read the
            // item get it from the database.
            DbObject<Item>.Adapter.Cache.Remove(this.Id);
            DbObject<Item>.Adapter.OnObjectChanged(OperationType.Changed, this.Id);
        }
        #endregion
    }
}
