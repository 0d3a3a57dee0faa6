/*
 * Reads sales-order lines through a custom SELECT per database dialect. The query joins each line
 * to its header document and computes the quantity left to realize. The MsSql query converts Data
 * and DostawaTermin with CONVERT style 121, while the MySql one reads them directly and also
 * returns ZOrr. Each line then exposes what manufacturing needs: item and BOM checks, linked
 * manufacturing orders, matching default master-schedule lines, and work orders found through
 * SalesOrderLink. Nearly every related object is loaded on first access and cached in a private
 * field, and Clear nulls those caches so the next read queries again. GetGroups splits lines into
 * groups keyed by article id according to a module setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hydra.Core;
using Hydra.Enova;
using Worm;
using Worm.Notification;
using Worm.Queryable;
using Worm.Ui.Core;

namespace Lorvirix.Manufacture.Business
{
    // Pozostalo is the stock quantity minus what outbound child documents have settled; it is
    // forced to 0 when any relation has settlement type 2, 3 or 5, when the line status is 1, or
    // when settlement exceeds the ordered quantity. Example: 10 ordered, 4 issued gives 4 settled
    // and 6 remaining, while 12 issued gives 0, never -2.
    // ZOrr (MySql) is the order's settlement by hand, from its own lines closed (StatusPozycji 1): 0 none, 1 some,
    // 2 all; the prefilter of MRP.ShowManuallyIssueSalesOrder hides the orders at 2.
    [DbCustomQuery(QueryType.Select, @"SELECT {0} * FROM
(SELECT p.CenaSymbol, p.WspolczynnikNum, p.WspolczynnikDen, d.NumerPelny, p.Id, p.Dokument, p.Ident, Lp, Nazwa, Towar, IloscValue, IloscSymbol, p.Opis, p.IloscMagazynuValue, p.IloscMagazynuSymbol, p.SumaNetto, p.SumaVat, p.SumaBrutto, p.CenaValue, p.Rabat, CONVERT(datetime, d.Data, 121) as Data, CONVERT(datetime, d.DostawaTermin, 121) as DostawaTermin, d.TerminRozliczenia,
CASE WHEN rozl.IsOk = 1 OR p.StatusPozycji = 1 OR (p.IloscMagazynuValue - ISNULL(rozl.iloscRozl, 0)) < 0 THEN 0 ELSE p.IloscMagazynuValue - ISNULL(rozl.iloscRozl, 0) END as Pozostalo
FROM PozycjeDokHan AS p
INNER JOIN DokHandlowe AS D ON p.Dokument = d.Id and d.Kategoria=302
LEFT JOIN (SELECT MAX(CASE WHEN r.Rozliczenie IN (2, 3, 5) THEN 1 ELSE 0 END) AS IsOk,  pr.NadrzednyDok, pr.NadrzednaIdent, SUM(pr.IloscMagazynuValue) iloscRozl FROM RelacjeHandlowe as r 
			JOIN PozRelHandlowej as pr on pr.Relacja = r.ID 
			JOIN DokHandlowe as cd on cd.id = r.Podrzedny 
			JOIN DefDokHandlowych as dd on dd.ID = cd.Definicja AND dd.KierunekMagazynu=-1 GROUP BY pr.NadrzednyDok, pr.NadrzednaIdent) as rozl On rozl.NadrzednyDok = p.Dokument AND rozl.NadrzednaIdent = p.Ident) as PozycjeDokHan {1} ", "MsSql")]
    [DbCustomQuery(QueryType.Select, @"SELECT * FROM
(SELECT p.CenaSymbol, p.WspolczynnikNum, p.WspolczynnikDen, d.NumerPelny, p.Id, p.Dokument, p.Ident, Lp, Nazwa, Towar, IloscValue, IloscSymbol, p.Opis, p.IloscMagazynuValue, p.IloscMagazynuSymbol, p.SumaNetto, p.SumaVat, p.SumaBrutto, p.CenaValue, p.Rabat, d.Data as Data, d.DostawaTermin as DostawaTermin, d.TerminRozliczenia,
CASE WHEN rozl.IsOk = 1 OR p.StatusPozycji = 1 OR (p.IloscMagazynuValue - IFNULL(rozl.iloscRozl, 0)) < 0 THEN 0 ELSE p.IloscMagazynuValue - IFNULL(rozl.iloscRozl, 0) END as Pozostalo,
(SELECT CASE WHEN MIN(o.StatusPozycji = 1) = 1 THEN 2 WHEN MAX(o.StatusPozycji = 1) = 1 THEN 1 ELSE 0 END FROM PozycjeDokHan AS o WHERE o.Dokument = p.Dokument) as ZOrr
FROM PozycjeDokHan AS p
INNER JOIN DokHandlowe AS d ON p.Dokument = d.Id and d.Kategoria=302
LEFT JOIN (SELECT MAX(CASE WHEN r.Rozliczenie IN (2, 3, 5) THEN 1 ELSE 0 END) AS IsOk,  pr.NadrzednyDok, pr.NadrzednaIdent, SUM(pr.IloscMagazynuValue) iloscRozl FROM RelacjeHandlowe as r 
			JOIN PozRelHandlowej as pr on pr.Relacja = r.ID 
			JOIN DokHandlowe as cd on cd.id = r.Podrzedny 
			JOIN DefDokHandlowych as dd on dd.ID = cd.Definicja AND dd.KierunekMagazynu=-1 GROUP BY pr.NadrzednyDok, pr.NadrzednaIdent) as rozl On rozl.NadrzednyDok = p.Dokument AND rozl.NadrzednaIdent = p.Ident) as PozycjeDokHan {1} {0}", "MySql")]
    [DbTable("PozycjeDokHan", TableFlags.UseCustomQuery)]
    public class SalesOrderLine : DocumentLine<SalesOrder, SalesOrderLine>, IPropertyExtendable
    {
        private Contractor _contractor;
        private Contractor _consignee;
        private Article _lineArticle;
        private IDocument _document;
        private SalesOrder _mainDocument;
        private Item _item;
        // Nullable so that null means "not computed yet"; a false result is cached just like a
        // true one.
        private bool? _existsComponents;
        private DbSet<Manufacture> _manufactures;
        private DbSet<ManufactureScheduleLine> _manufactureScheduleLines;
        private WorkOrderLine _workOrderLine;
        private DbSet<WorkOrderLine> _workOrderLines;
        private WorkOrder _workOrder;
        private DbSet<WorkOrder> _workOrders;
        private ExtendedObjectSet _extendedProperties;
        private ProcessLaborWorkerFactory _processLaborWorker;
        private MachineLaborWorkerFactory _machineLaborWorker;
        private WorkCenterLaborWorkerFactory _workCenterLaborWorker;

        /// <summary>
        /// Data wydania z dokumentu nadrzędnego.
        /// </summary>
        [DbField("data")]
        public DateTime Date { get; set; }

        /// <summary>
        /// Termin realizacji z dokumentu nadrzędnego.
        /// </summary>
        [DbField("DostawaTermin")]
        public DateTime Term { get; set; }

        /// <summary>
        /// Kontrahent z dokumentu nadrzędnego.
        /// </summary>
        public Contractor Contractor
        {
            // Contractor and Consignee take their ids from MainDocument, so the first read of
            // either also loads the header order.
            get { return _contractor ?? (_contractor = DbObject<Contractor>.GetOrCreate(MainDocument.ContractorId)); }
        }

        /// <summary>
        /// Odbiorca z dokumentu nadrzędnego.
        /// </summary>
        public Contractor Consignee
        {
            get { return _consignee ?? (_consignee = DbObject<Contractor>.GetOrCreate(MainDocument.ConsigneeId)); }
        }

        /// <summary>
        /// Towar pozycji
        /// </summary>
        [DbForeignKey("Towar")]
        public Article LineArticle
        {
            // Loads the Article by ArticleId. Item below is a different object, searched by the
            // same ArticleId.
            get { return _lineArticle ?? (_lineArticle = DbObject<Article>.GetOrCreate(ArticleId)); }
        }

        /// <summary>
        /// Dokument pozycji
        /// </summary>
        public IDocument Document
        {
            // Document and MainDocument both load by DocumentId but as different types,
            // SalesOrderDocument and SalesOrder, each cached separately.
            get { return _document ?? (_document = DbObject<SalesOrderDocument>.GetOrCreate(DocumentId)); }
        }

        /// <summary>
        /// Wartość VAT dokumentu
        /// </summary>
        public decimal VatValue
        {
            // Not cached here; each read converts the header's VatValue to decimal through
            // MainDocument.
            get { return Convert.ToDecimal(MainDocument.VatValue); }
        }

        /// <summary>
        /// Wartość brutto dokumentu
        /// </summary>
        public decimal GrossValue
        {
            get { return MainDocument.GrossValue; }
        }

        /// <summary>
        /// Zamówienie sprzedaży
        /// </summary>
        [DbForeignKey("Dokument")]
        public SalesOrder MainDocument
        {
            get { return _mainDocument ?? (_mainDocument = DbObject<SalesOrder>.GetOrCreate(DocumentId)); }
        }

        /// <summary>
        /// Asortyment pozycji zamówienia sprzedaży
        /// </summary>
        public Item Item
        {
            // Looked up by a condition on ArticleId rather than by id; ExistsItem and ExistsBOM
            // test whether the result has a positive Id.
            get { return _item ?? (_item = DbObject<Item>.GetOrCreate(item => item.ArticleId == ArticleId)); }
        }

        /// <summary>
        /// Sprawdza czy Receptura ma dostepne komponenty tj. Packback lub Pickup
        /// </summary>
        public bool ExistsComponents
        {
            get
            {
                if (_existsComponents == null)
                {
                    _existsComponents = BOM.CheckAvailableLines(Item.DefaultBOM, Convert.ToDecimal(ToDoQty)).Succeed;
                }

                return _existsComponents.Value;
            }
        }

        /// <summary>
        /// Sprawdza czy istnieje odpowiedni Asortyment dla poprawnego utworzenia Zlecenia Produkcji
        /// </summary>
        public bool ExistsItem
        {
            get { return Item.Id > 0; }
        }

        /// <summary>
        /// Sprawdza czy istnieje odpowiednia Receptura dla poprawnego utworzenia Zlecenia Produkcji
        /// </summary>
        public bool ExistsBOM
        {
            // The && stops before Item.BOMs is read when no item with a positive id was found.
            get { return Item.Id > 0 && Item.BOMs.Any(); }
        }

        /// <summary>
        /// Zlecenia produkcyjne, które pochodzą z tej pozycji zamówienia sprzedaży.
        /// </summary>
        public DbSet<Manufacture> Manufactures
        {
            get
            {
                if (_manufactures == null)
                {
                    _manufactures = new DbSet<Manufacture>();

                    // Selects links where this line is the child and a Manufacture is the parent;
                    // their ParentId values are the manufacture ids.
                    var links = DbObject<Link>.Where(link =>
                        link.BusinessObjectChild == BusinessObject.SalesOrderLine &&
                        link.ChildId == Id && link.BusinessObjectParent == BusinessObject.Manufacture)
                        .Load();

                    // Loads all linked manufactures in one WhereIn query.
                    var manufactures = DbObject<Manufacture>.WhereIn(mr => mr.Id, links.Select(l => l.ParentId)).Load();

                    foreach (var manufacture in manufactures)
                    {
                        // A manufacture without a work order is kept. One with a work order is
                        // kept only if that order is saved and not canceled. For example, three
                        // links (no order, unsaved order, canceled order) keep only the first.
                        if (manufacture.WorkOrderId == DbObject.NullId)
                            _manufactures.Add(manufacture);
                        else if (manufacture.WorkOrder != null && manufacture.WorkOrder.IsNew == false
                                                         && manufacture.WorkOrder.WorkOrderState !=
                                                         WorkOrderState.Canceled)
                            _manufactures.Add(manufacture);
                    }
                }

                return _manufactures;
            }
        }

        /// <summary>
        /// Pierwsze istniejące zlecenie produkcyjne, które pochodzą z tej pozycji zamówienia sprzedaży.
        /// </summary>
        public Manufacture Manufacture
        {
            get {
                // With no kept manufactures this returns a new unsaved Manufacture, not null. It
                // is not cached, so each such read gives a fresh instance.
                return Manufactures.FirstOrDefault() ?? new Manufacture();
            }
        }

        /// <summary>
        /// Plany produkcji, które pochodzą z tej pozycji zamówienia sprzedaży.
        /// </summary>
        public DbSet<ManufactureScheduleLine> ManufactureScheduleLines
        {
            get
            {
                    if(_manufactureScheduleLines == null)
                {
                    _manufactureScheduleLines = new DbSet<ManufactureScheduleLine>();

                    // Only the master schedule flagged IsDefault is used.
                    MasterSchedule masterSchedule = DbObject<MasterSchedule>.Where(mps => mps.IsDefault).Get();

                    // Without a default schedule the empty set is still cached, so later reads do
                    // not query again.
                    if (masterSchedule != null)
                    {
                        // Item is resolved once into a local, so the filter compares each schedule
                        // line against a fixed value.
                        int itemId = this.Item.Id;

                        // Materialized with ToArray before being copied into the cached set.
                        var manufactureSchedules = masterSchedule.ManufactureLines.Where(mrp => mrp.ItemId == itemId).ToArray();

                        foreach (var schedule in manufactureSchedules)
                        {
                            _manufactureScheduleLines.Add(schedule);
                        }
                    }
                }

                return _manufactureScheduleLines;
            }
        }

        /// <summary>
        /// Zamówiona ilość w do magazynu dla planów produkcji bez uwzględnienia warunku stanów na planach
        /// </summary>
        public decimal ManufactureScheduleQty
        {
            get
            {
                // An empty set sums to 0.
                return ManufactureScheduleLines.Sum(manufactureSchedule => manufactureSchedule.ToDoQty);
            }
        }

        /// <summary>
        /// Ilość zapotrzebowań z zleceń produkcyjnych (z wyłączeniem zleceń produkcyjnych dla operacji).
        /// </summary>
        public decimal ManufactureQty
        {
            get
            {
                // Counts only top-level manufactures: those without a parent or whose parent is
                // unsaved. For example, quantities 5 (no parent) and 3 (saved parent) give 5.
                return Manufactures.Where(m => m.ManufactureParent == null || m.ManufactureParent.IsNew)
                    .Sum(manufacture => manufacture.ToDoQty);
            }
        }

        /// <summary>
        /// Pozostała do realizacji ilość pozycji zamówienia.
        /// </summary>
        [DbField("Pozostalo")]
        public double ToDoQty { get; set; }

        /// <summary>
        /// Ilość planowana do wykonania
        /// </summary>
        public decimal PlanQty { get; set; }

        /// <summary>
        /// Tworzy nowe zlecenie produkcji na podstawie pozycji zamówienia sprzedażowego.
        /// </summary>
        public Result AddToManufacture()
        {
            return Manufacture.CreateManufacture(this);
        }

        public ProcessLaborWorkerFactory ProcessLaborWorker
        {
            get
            {
                // Each worker factory is built once per line with this line passed in, and is
                // cached until Clear.
                return _processLaborWorker ?? (_processLaborWorker = new ProcessLaborWorkerFactory(this));
            }
        }

        public MachineLaborWorkerFactory MachineLaborWorker
        {
            get
            {
                return _machineLaborWorker ?? ( _machineLaborWorker = new MachineLaborWorkerFactory(this));
            }
        }

        public WorkCenterLaborWorkerFactory WorkCenterLaborWorker
        {
            get
            {
                return _workCenterLaborWorker ?? (_workCenterLaborWorker = new WorkCenterLaborWorkerFactory(this));
            }
        }

        public WorkOrderLine WorkOrderLine
        {
            // Looked up through SalesOrderLink by this line's Id. A missing result becomes a new
            // WorkOrderLine, which is cached too, so the lookup is not repeated.
            get { return _workOrderLine ?? (_workOrderLine = SalesOrderLink.GetWorkOrderLineBySalesOrderLineId(Id) ?? new WorkOrderLine()); }
        }

        public DbSet<WorkOrderLine> WorkOrderLines
        {
            get {
                return _workOrderLines ?? (_workOrderLines = SalesOrderLink.GetWorkOrderLinesBySalesOrderLineId(Id));
            }
        }

        public DbSet<RoutingLine> RoutingLines
        {
            // Not cached: each read runs a new WhereIn over the WorkOrderLines ids. The ids are
            // cast to int? to match the nullable WorkOrderLineId.
            get { return DbObject<RoutingLine>.WhereIn(rl => rl.WorkOrderLineId, WorkOrderLines.Select(wol => (int?)wol.Id)).Load(); }
        }

        public WorkOrder WorkOrder
        {
            // Same pattern as WorkOrderLine: the first linked work order, or a new cached
            // WorkOrder when none is found.
            get { return _workOrder ?? ( _workOrder = SalesOrderLink.GetWorkOrderBySalesOrderLineId(Id) ?? new WorkOrder()); }
        }
        public DbSet<WorkOrder> WorkOrders
        {
            get {
                return _workOrders ?? (_workOrders = SalesOrderLink.GetWorkOrdersBySalesOrderLineId(Id));
            }
        }

        public ExtendedObjectSet ExtendedObjectSet
        {
            get { return _extendedProperties ?? (_extendedProperties = new ExtendedObjectSet(this)); }
        }

        /// <summary>
        /// Grupuje pozycje zamówienia sprzedaży: ByProduct - ArticleId; ByContractorThenProduct - Kontrahent, ArticleId
        /// </summary>
        public static IEnumerable<IGrouping<int, SalesOrderLine>> GetGroups(IEnumerable<SalesOrderLine> salesOrderLines)
        {
            // As an iterator, this reads the setting when enumeration starts rather than at the
            // call, and an unknown setting throws ArgumentOutOfRangeException on the first
            // MoveNext.
            switch (ManufactureModule.Settings.AddToManufactureGroupingMethod)
            {
                case ProductGroupingMethod.ByProduct:
                    foreach (var grouping in salesOrderLines.GroupBy(s => s.ArticleId))
                    {
                        yield return grouping;
                    }
                    break;
                // Groups by contractor and article but keys each group by ArticleId alone, so
                // several groups can share a key. For example, article 7 ordered by two
                // contractors yields two groups keyed 7. Reading Contractor here loads each line's
                // header order.
                case ProductGroupingMethod.ByContractorThenProduct:
                    foreach (var grouping in salesOrderLines.GroupBy( s => new { s.Contractor, s.ArticleId }))
                    {
                        yield return new Grouping<int, SalesOrderLine>( grouping.Key.ArticleId, grouping );
                    }
                    break;
                case ProductGroupingMethod.NotGroup:
                    // Each line becomes its own one-element group keyed by its ArticleId, in input
                    // order.
                    foreach (var line in salesOrderLines)
                    {
                        yield return new Grouping<int, SalesOrderLine>(line.ArticleId, new[] { line });
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

        }

        public override void Clear()
        {
            // The base clear runs first, then every lazily loaded relation, flag and worker
            // factory is reset, so each is rebuilt on its next read.
            base.Clear();
            _contractor = null;
            _consignee = null;

            _lineArticle = null;
            _document = null;
            _mainDocument = null;

            _item = null;
            _existsComponents = null;
            _manufactures = null;
            _manufactureScheduleLines = null;

            _processLaborWorker = null;
            _machineLaborWorker = null;
            _workCenterLaborWorker = null;

            _workOrderLine = null;
            _workOrderLines = null;
            _workOrder = null;
            _workOrders = null;
        }
        public override string ToString()
        {
            // OrdinalNo 3 gives "Lp. 3 " followed by the Shortcut of the lazily loaded
            // SalesOrderDocument.
            return string.Format("Lp. {0} {1}", OrdinalNo, Document.Shortcut);
        }

        void IPropertyExtendable.OnPropertyChanged(string propertyName)
        {
            // The explicit interface implementation forwards the call to the base class's
            // OnPropertyChanged.
            base.OnPropertyChanged(propertyName);
        }
    }
}
