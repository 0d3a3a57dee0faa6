/*
 * Holds bill-of-materials structures and their lines. BOM is the base structure type: it lazily
 * finds the calculated structure it was made from through Link records, and it lazily loads its
 * work order lines. BOMLine estimates a cost for each kind of line, exposes issue and reservation
 * figures, and copies whole line trees from one structure to another. The copy works by recursion:
 * CopyLines picks the lines under one parent, CopyLine saves each copy, and CopyLines then runs
 * again for that copy's children, expanding phantom or manufactured items and reserving stock
 * where the work order type allows it. Each lazily cached value stays until Clear resets it.
 */
using System;
using System.Linq;
using Lorvirix.Manufacture.Business.Schedules;
using Worm;
using Worm.Authentication;
using Worm.Notification;

namespace Lorvirix.Manufacture.Business
{
    /// <inheritdoc />
    /// <summary>
    /// Kanowa <see cref="T:Lorvirix.Manufacture.Business.DbObject" />, <see cref="T:Worm.Annotations.DbTable" />
    /// Właściwość <see cref="P:Lorvirix.Manufacture.Business.MRPBase`1.Type" /> musi być <see cref="F:Lorvirix.Manufacture.Business.BOMType.BaseBOM" />
    /// <para>@UseInBso</para>
    /// </summary>
    /// <seealso cref="T:Lorvirix.Manufacture.Business.BOMBase`1" />
    /// <seealso cref="T:Lorvirix.Manufacture.Business.IClearable" />
    [Permission(Permission.Boms)]
    [DbTable("BOM", "(Type = 1)")]
    public class BOM : BOMBase<BOM>
    {
        /// <summary>
        /// Lazy caches filled on first access; Clear sets them back to null so the next read
        /// queries the database again.
        /// </summary>
        private CalculatedBOM _sourceCalculatedBOM;
        private DbSet<WorkOrderLine> _workOrderLines;
        public BOM()
        {
            // Fixes the structure type for every new instance, so objects built in code match the
            // rows this class maps to.
            Type = BOMType.BaseBOM;
        }

        public CalculatedBOM SourceCalculatedBOM
        {
            get
            {
                // A null cache means "not looked up yet"; once the lookup runs, its result, even
                // an empty placeholder, is reused until Clear.
                if (_sourceCalculatedBOM == null)
                {
                    // Looks for Link rows whose parent is a calculated structure and whose child
                    // is this BOM's Id.
                    var links = DbObject<Link>.Where(link => link.BusinessObjectParent == BusinessObject.CalculatedBOM && link.BusinessObjectChild == BusinessObject.BOM && link.ChildId == Id).Load();
                    // When several links match, the first one is used; when none match, a new
                    // unsaved CalculatedBOM is returned instead of null, so callers never get null
                    // here.
                    _sourceCalculatedBOM = links.Any() ? DbObject<CalculatedBOM>.GetOrCreate(links.FirstOrDefault().ParentId) : new CalculatedBOM();
                }
                return _sourceCalculatedBOM;
            }
        }

        /// <summary>
        /// Loaded once on first access and kept until Clear.
        /// </summary>
        public DbSet<WorkOrderLine> WorkOrderLines => _workOrderLines ?? (_workOrderLines = WorkOrderLine.Load(this));

        /// <see cref="M:Lorvirix.Manufacture.Business.MRPBase`1.Clear" />
        public override void Clear()
        {
            // Runs the base reset first, then drops this class's own caches so that the relations
            // are read again after a reload.
            base.Clear();
            _workOrderLines = null;
            _sourceCalculatedBOM = null;
        }
    }

    /// <summary>
    /// <para>Kanowa <see cref="T:Lorvirix.Manufacture.Business.DbObject" />, <see cref="T:Worm.Annotations.DbTable" />  </para>
    /// </summary>
    /// <seealso cref="T:Lorvirix.Manufacture.Business.LineBase`1" />
    /// <seealso cref="T:Lorvirix.Manufacture.Business.IClearable" />
    [Permission(Permission.BomLines)]
    [DbTable("BOMItem")]
    [Serializable]
    [System.Diagnostics.DebuggerDisplay("{TreeLineNr} {Shortcut}")]
    public class BOMLine : LineBase<BOMLine>
    {
        /// <summary>
        /// Null means the cost has not been computed yet; EstimatedCost fills it once and Clear
        /// resets it.
        /// </summary>
        private decimal? _estimatedCost;
        private RoutingLine _parentroutingLine;
        private RoutingLine _routingLine;
        private DbSet<BOMLineRes> _reservations;
        private DbSet<BOMLineRes> _warehouseReservations;
        private DbSet<BOMLineRes> _resourceReservations;
        private BOMLineRes _bomLineRes;
        private DbSet<WorkOrderIssue> _workOrderIssues;

        /// <summary>
        /// Starts as an empty in-memory set and is not reset by Clear.
        /// </summary>
        public DbSet<LotIssue> LotIssues { get; set; } = new DbSet<LotIssue>();

        public BOMLine()
        {
            Type = BOMLineType.IssueLine;
        }

        /// <summary>
        /// Stores the owning structure in the inherited field, after the parameterless constructor
        /// has already set the line type to IssueLine.
        /// </summary>
        public BOMLine(IBOM bom) : this()
        {
            _bom = bom;
        }

        /// <see cref="P:Lorvirix.Manufacture.Business.ImportParameters.LineType" />
        public string LineType => ItemTypeName ?? "Proces";

        /// <summary>
        /// Yields null when there is no Item, which makes LineType fall back to its default text.
        /// </summary>
        public string ItemTypeName => Item?.ItemTypeName;

        /// <summary>
        /// Picks the cost formula by line type. Only non-manufactured input lines and routing norms
        /// use the quantity argument; any line type the switch does not list costs 0.
        /// </summary>
        private decimal GetEstimatedCost(decimal quantity)
        {
            decimal estimatedCost = 0.0m;

            switch (Type)
            {
                case BOMLineType.IssueLine:
                    // Output-only lines (Input false) fall through both branches and cost 0.
                    if (Input && Item.Type == ItemType.Manufacture)
                    {
                        //Wczytwanie kosztu do/z struktury bazowej materiał.
                        if (BaseBom.MultiLevelBOM && Children.Any())
                            estimatedCost = Children.Sum(child => child.EstimatedCost);
                        else
                        {
                            // Without multi-level children, the item's default structure cost is
                            // scaled per unit of its batch; for example IssuePlanQty 5, structure
                            // cost 200 and BatchSize 10 give 100, and a batch of 0 gives 0.
                            var bom = Item.DefaultBOM;
                            if (bom != null)
                                estimatedCost = bom.BatchSize > 0 ? IssuePlanQty * bom.EstimatedCost / bom.BatchSize : 0;
                        }
                    }
                    else if (Input && Item.Type != ItemType.Manufacture)
                    {
                        //Wczytywanie kosztu do/z struktury
                        estimatedCost = BaseBom.BatchSize > 0 ?
                            quantity * IssuePlanQty / BaseBom.BatchSize * LinePrice : 0;
                    }
                    // EstimatedCost passes BaseBom.BatchSize as the quantity, so the purchase
                    // formula reduces to IssuePlanQty * LinePrice; for example batch 10, plan 3
                    // and price 4 give 10 * 3 / 10 * 4 = 12.
                    break;
                case BOMLineType.RoutingLine:
                    // The labor rate is turned into a cost in one of two ways: from the norms when
                    // there is no work order line, or from the scheduled hours when there is one.
                    decimal laborCost;

                    if (!WorkOrderLineId.HasValue)
                    {
                        laborCost = LaborCost;

                        // Without a work order line, the norms and the quantity decide the labor
                        // cost.
                        laborCost = CalculateLaborCost(Norms, laborCost, quantity);

                        estimatedCost = SetupCost + laborCost + FixedCost + VariableCost;
                    }
                    else if (WorkOrderLineId.HasValue)
                    {
                        laborCost = LaborCost;

                        // The schedule is matched on both the work order line and this routing
                        // line's Id.
                        var schedule = Schedule.Get(s => s.WorkOrderLineId == WorkOrderLineId && s.RoutingLineId == Id);
                        if (schedule != null)
                        {
                            // The rate is multiplied by the scheduled setup plus labor hours; for
                            // example a rate of 30 with 0.5 h setup and 1.5 h labor gives 60.
                            laborCost *= (decimal)(schedule.SetupTime + schedule.LaborTime).TotalHours;
                        }
                        else if (Norms.Any())
                        {
                            // Without a schedule the norms are used; if there are no norms either,
                            // LaborCost stays the raw rate.
                            laborCost = CalculateLaborCost(Norms, laborCost, quantity);
                        }

                        // Setup, fixed and variable costs are added unscaled on top of the labor
                        // part.
                        estimatedCost = SetupCost + laborCost + FixedCost + VariableCost;
                    }
                    break;
                // A phantom line takes the whole estimated cost of the phantom structure, without
                // scaling it by quantity or batch.
                case BOMLineType.PhantomLine:
                    //Może wczytywac koszt z składnika phantom
                    var phantomBom = Item.PhantomBOM;
                    if (phantomBom != null)
                        estimatedCost = phantomBom.EstimatedCost;
                    break;
            }
            return estimatedCost;
        }

        /// <summary>
        /// <para>Szacowany koszt składnika, zależy od typu składnika.</para>
        /// <para>Dla składnika produkcyjnego typu <see cref="F:Lorvirix.Manufacture.Business.BOMLineType.IssueLine" /> koszt przeliczany jest na cenę dla ilości planowanej zużycia .</para>
        /// <para>Dla składnika typu <see cref="F:Lorvirix.Manufacture.Business.BOMLineType.RoutingLine" /> zalezy od obciązenia i czasu operacji, kosztu nadgodzin i stałego.</para>
        /// <para>Dla składnika typu <see cref="F:Lorvirix.Manufacture.Business.BOMLineType.PhantomLine" /> koszt pobierany jest ze struktury phantom</para>
        /// </summary>
        public decimal EstimatedCost
        {
            get
            {
                // Computed once for the base structure's batch size and cached until Clear.
                if (_estimatedCost == null)
                    _estimatedCost = GetEstimatedCost(BaseBom.BatchSize);
                return _estimatedCost.Value;
            }
        }

        /// <summary>
        /// <para>Zwraca Cenę Klasy Katalogowej produktu.</para>
        /// <para> <see cref="P:Lorvirix.Manufacture.Business.LineBase`1.LinePrice" /> dostępna w BO.</para>
        /// 
        /// <para>@UseInBso</para>
        /// </summary>
        public decimal LinePrice => GetLinePrice(Item);
        /// <summary>
        /// Koszt określony na podstawie parametrów wejściowych składnika i ceny składnika
        /// </summary>
        public decimal QuantityCost => !Input ? 0.0m : Quantity * LinePrice;
        /// <summary>
        /// Koszt określony na podstawie parametrów wejściowych składnika i zakupowej ceny składnika
        /// </summary>
        public decimal QuantityPurchaseCost => !Input ? 0.0m : Quantity * Item?.ArticlePurchasePrice ?? 0.0m;
        /// <summary>
        /// Koszt określony na podstawie parametrów wejściowych składnika i bazowej ceny produktu
        /// </summary>
        public decimal QuantityBaseCost => !Input ? 0.0m : Quantity * Item?.ArticleBasePrice ?? 0.0m;
        /// <summary>
        /// Koszt określony na podstawie parametrów wejściowych składnika i bazowej ceny składnika
        /// </summary>
        public decimal QuantityItemBaseCost => !Input ? 0.0m : Quantity * Item?.BasePrice ?? 0.0m;
        /// <summary>
        /// Koszt pozycji składnika obliczony na podstawie wydania
        /// </summary>
        public decimal IssueCost => !Input ? 0.0m : IssueQty * LinePrice;
        /// <summary>
        /// Koszt zakupowy pozycji składnika obliczony na podstawie wydania
        /// </summary>
        public decimal IssuePurchaseCost => !Input ? 0.0m : IssueQty * Item?.ArticlePurchasePrice ?? 0.0m;
        /// <summary>
        /// Koszt bazowy pozycji składnika obliczony na podstawie wydania
        /// </summary>
        public decimal IssueBaseCost => !Input ? 0.0m : IssueQty * Item?.ArticleBasePrice ?? 0.0m;
        /// <summary>
        /// Koszt bazowy składnika obliczony na podstawie wydania
        /// </summary>
        public decimal IssueItemBaseCost => !Input ? 0.0m : IssueQty * Item?.BasePrice ?? 0.0m;

        /// <summary>
        /// Pozycja operacji nadrzędnego składnika typu <see cref="F:Lorvirix.Manufacture.Business.BOMLineType.RoutingLine" />
        /// </summary>
        public RoutingLine ParentRoutingLine
        {
            // Loaded from ParentId on first read; the setter below replaces the cached object and
            // keeps ParentId in step with it.
            get => _parentroutingLine ?? (_parentroutingLine = DbObject<RoutingLine>.GetOrCreate(ParentId));
            set
            {
                _parentroutingLine = value;
                // Assigning null also clears ParentId.
                ParentId = _parentroutingLine?.Id;
            }
        }

        /// <summary>
        /// Składnik marszutu operacji (operacja technologiczna) jeżeli typ składnika Operacja
        /// </summary>
        public RoutingLine RoutingLine => _routingLine ?? (_routingLine = Type == BOMLineType.RoutingLine ? DbObject<RoutingLine>.GetOrCreate(Id) : null);

        /// <summary>
        /// Wszystkie Rezerwacje składnika BOM
        /// </summary>
        public DbSet<BOMLineRes> Reservations => _reservations ?? (_reservations = LoadOrEmptyIfNew(BOMLineRes.Select(this)));

        /// <summary>
        /// Rezerwacje składnika BOM w magazynie
        /// </summary>
        public DbSet<BOMLineRes> WarehouseReservations => _warehouseReservations ?? (_warehouseReservations = BOMLineRes.Load(this, LineResType.Warehouse));

        /// <summary>
        /// Rezerwacje składnika BOM w zasobach.
        /// </summary>
        public DbSet<BOMLineRes> ResourceReservations => _resourceReservations ?? (_resourceReservations = BOMLineRes.Load(this, LineResType.OnlyResource));

        /// <summary>
        /// Rezerwacja materiałowa składnika BOM.
        /// </summary>
        public BOMLineRes Reservation => _bomLineRes ?? (_bomLineRes = BOMLineRes.Select(this, LineResType.Warehouse).Get());

        /// <summary>
        /// Zwraca sumę ilości rezerwacji BOMLineRes
        /// </summary>
        public decimal ReservationQty => WarehouseReservations.Any() ? WarehouseReservations.Sum(r => r.Quantity) : 0.0m;


        /// <summary>
        /// Zwraca sumę ilości rezerwacji BOMLineRes
        /// </summary>
        public decimal ResourceReservationQty => ResourceReservations.Any() ? ResourceReservations.Sum(r => r.Quantity) : 0.0m;

        /// <summary>
        /// Lista wydań materiałowych BOMLine
        /// 
        /// @UseInBso
        /// </summary>
        public DbSet<WorkOrderIssue> WorkOrderIssues => _workOrderIssues ?? (_workOrderIssues = WorkOrderIssue.Load(this));

        /// <summary>
        /// Recomputes IssueQty from the recorded issues and saves the line, returning the save
        /// result.
        /// </summary>
        public Result SetIssueQty()
        {
            // Reset first, so a line with no work order line ends up with an issue quantity of 0.
            IssueQty = 0;
            if (WorkOrderLine != null)
            {
                // Sums the issues booked for this work order line, this line's Id and this item.
                IssueQty = WorkOrderIssue.GetTotalIssue(WorkOrderLine.Id, Id, ItemId);
            }

            // The save runs whether or not anything changed.
            return Save();
        }

        /// <see cref="M:Lorvirix.Manufacture.Business.MRPBase`1.OnBeforeDelete(Worm.Result)" />
        protected override void OnBeforeDelete(Result result)
        {
            // Base validation runs first; the permission check and the related-object checks then
            // add errors to the same result instead of throwing.
            base.OnBeforeDelete(result);

            CheckUserPermition(BaseBom, result);

            // A routing line record that shares this line's Id, if there is one, validates its own
            // related objects before deletion.
            DbObject<RoutingLine>.Get(Id)?.ValidateRelated(result);
        }

        /// <summary>
        /// Sprawdza uprawnienia użytkownika do usunięcia struktury (zlecenia/phantom/kalkulacyjnej).
        /// </summary>
        /// <param name="bom"></param>
        /// <param name="result"></param>
        public static void CheckUserPermition(IBOM bom, Result result)
        {
            // Without a structure there is nothing to check, so no error is added.
            if (bom == null)
                return;

            // The logged-in session user is cast to User to reach HasAccess and LoginName.
            var user = (User)Session.LoggedUser;
            // Each structure type maps to its own delete permission; a structure type not listed
            // here gets no check.
            switch (bom.Type)
            {
                case BOMType.BaseBOM:
                    if (!user.HasAccess(Permission.Boms, AccessRights.Delete))
                        result.AddError("Użytkownik " + user.LoginName + " nie posiada uprawnienia do usunięcia składnika Struktury!");
                    break;
                case BOMType.WorkOrderBOM:
                    if (!user.HasAccess(Permission.WorkOrderBoms, AccessRights.Delete))
                        result.AddError("Użytkownik " + user.LoginName + " nie posiada uprawnienia do usunięcia składnika Struktury Zlecenia!");
                    break;
                case BOMType.CalculatedBOM:
                    if (!user.HasAccess(Permission.CalulatedBoms, AccessRights.Delete))
                        result.AddError("Użytkownik " + user.LoginName + " nie posiada uprawnienia do usunięcia składnika Struktury Kalkulacyjnej!");
                    break;
                case BOMType.PhantomBOM:
                    if (!user.HasAccess(Permission.PhantomBoms, AccessRights.Delete))
                        result.AddError("Użytkownik " + user.LoginName + " nie posiada uprawnienia do usunięcia składnika Struktury Fantom!");
                    break;
            }
        }

        /// <see cref="M:Lorvirix.Manufacture.Business.MRPBase`1.Clear" />
        public override void Clear()
        {
            // Base state is cleared first; then every cached relation and the cached cost are
            // dropped so that they are recomputed from fresh data.
            base.Clear();
            _estimatedCost = null;
            _parentroutingLine = null;
            _routingLine = null;
            _reservations = null;
            _warehouseReservations = null;
            _resourceReservations = null;
            _bomLineRes = null;
            _workOrderIssues = null;
        }

        public void SetIssueValue()
        {
            // The quantity still to issue never goes below zero: Quantity 10 with IssueQty 4 gives
            // 6, and Quantity 10 with IssueQty 12 gives 0.
            ToIssueQty = Quantity - IssueQty > 0 ? Quantity - IssueQty : 0;
            // Scrap is a percentage of the remaining quantity; for example 6 to issue with Scrap 5
            // gives 0.3.
            ToIssueScrapQty = ToIssueQty * Scrap / 100;
        }

        public static int CompareLineByNr(BOMLine line1, BOMLine line2)
        {
            // Comparison delegate that orders lines by LineNr ascending.
            return line1.LineNr.CompareTo(line2.LineNr);
        }

        /// <summary>
        /// Top-level copy: level 0, root source lines (ParentId null), and copies placed at the
        /// root of the destination.
        /// </summary>
        public static Result CopyLines(IBOM sourceBom, IBOM destBom, WorkOrderLine workOrderLine, decimal destBatchSize)
            => CopyLines(sourceBom, destBom, workOrderLine, destBatchSize, 0, null, null);

        /// <summary>
        /// Kopiowanie linii struktury
        /// </summary>
        /// <param name="sourceBom"></param>
        /// <param name="destBom"></param>
        /// <param name="workOrderLine"></param>
        /// <param name="destBatchSize"></param>
        /// <param name="level"></param>
        /// <param name="srcParentId"></param>
        /// <param name="dstParentId"></param>
        /// <returns></returns>
        public static Result CopyLines(IBOM sourceBom, IBOM destBom, WorkOrderLine workOrderLine, decimal destBatchSize, int level, int? srcParentId, int? dstParentId)
        {
            // Copies the lines whose ParentId equals srcParentId in LineNr order, then recurses
            // for each copy's children, so the tree shape is kept and the copies keep the same
            // order.
            Result result = new Result();

            // A missing source or destination copies nothing and returns an empty result.
            if (sourceBom == null || destBom == null)
                return result;

            foreach (BOMLine sourceLine in sourceBom.Lines.Where(sourceLine => sourceLine.ParentId == srcParentId).OrderBy(ln => ln.LineNr))
            {
                // destLine receives the saved copy; its new Id becomes the destination parent for
                // the recursive call below.
                result += CopyLine(sourceLine, sourceBom, workOrderLine, destBom, dstParentId, destBatchSize, level, out BOMLine destLine); //Kopiowanie linii

                // This check reads the accumulated result rather than only the current line's
                // result.
                if (!result.Succeed)
                    continue;

                // Children are copied with the same level value; only the phantom or manufactured
                // expansion inside CopyLine raises the level.
                result += CopyLines(sourceBom, destBom, workOrderLine, destBatchSize, level, sourceLine.Id, destLine.Id);
            }

            return result;
        }

        //Kopiowanie linii
        private static Result CopyLine(BOMLine sourceLine, IBOM sourceBom, WorkOrderLine workOrderLine, IBOM destBom, int? parentId, decimal destBatchSize, int level, out BOMLine destLine)
        {
            Result result = new Result();

            // The copy starts with every field of the source line and then gets the changes below.
            destLine = CreateCopyAsNew(sourceLine); //Tworzenie kopii

            destLine.BOMId = destBom.Id;
            if (destLine.IsRoutingLine)
            {
                // A routing line with no quantity, or from a source whose batch is not positive,
                // takes the whole destination batch; otherwise it scales by the batch ratio.
                // Example: destBatchSize 50, quantity 4, source batch 10 gives 20.
                destLine.Quantity = destLine.Quantity > 0 && sourceBom.BatchSize > 0 ? destBatchSize * destLine.Quantity / sourceBom.BatchSize : destBatchSize;
            }
            else
            {
                // Non-routing quantities scale by destBatchSize / source batch; for example
                // quantity 2, source batch 10 and destination batch 50 give 10. A source batch
                // that is not positive gives 0.
                destLine.Quantity = sourceBom.BatchSize > 0 ? destBatchSize * destLine.Quantity / sourceBom.BatchSize : 0;
            }

            // Level, parent, work order line and structure are replaced so the copy belongs to the
            // destination tree.
            destLine.Level = level;
            destLine.ParentId = parentId;
            destLine.WorkOrderLineId = workOrderLine?.Id;
            destLine.TransferBatch = destLine.TransferBatch;
            // Saved before anything else so that the copy has its own Id, which later steps use
            // for features, the routing record and child parents.
            result.Append(destLine.Save());

            if (!result.Succeed)
                return result;

            // Added to the in-memory line collection only after a successful save.
            destBom.Lines.Add(destLine);

            CopyFeatures(sourceLine, destLine, true);

            // Non-routing output-only lines stop here. Routing lines copy their routing data;
            // input lines may expand or reserve stock, depending on the work order type.
            switch (destLine.IsRoutingLine)
            {
                case false when !destLine.Input:
                    return result;
                case true:
                    {
                        // The routing record shares its Id with the line, so the source and copy
                        // records are fetched by the two line Ids.
                        RoutingLine srcRl = DbObject<RoutingLine>.GetOrCreate(sourceLine.Id), destRl = DbObject<RoutingLine>.GetOrCreate(destLine.Id);

                        CopyChildObjects(srcRl, destRl); //Kopiowanie kolekcji powiązanych złożeń

                        result.Append(destRl.Save());

                        break;
                    }
                default:
                    {
                        // With no work order line there is no work order type, so input lines are
                        // copied without expansion or reservation.
                        WorkOrderType workOrderType = workOrderLine?.WorkOrder.WorkOrderType;

                        if (workOrderType == null)
                            return result;

                        if (IsPhantomWithBom(destLine))
                        {
                            // A phantom line is replaced in the tree by its phantom structure's
                            // lines, placed under the copy at the next level, with IssuePlanQty as
                            // the batch.
                            result.Append(CopyLines(destLine.Item.PhantomBOM, destBom, workOrderLine, destLine.IssuePlanQty, level + 1, null, destLine.Id));
                        }
                        else if (IsManufacureWithBom(destLine))
                        {
                            if (workOrderType.UseMultiLevelBOM)
                            {
                                // A manufactured item is expanded one level deeper only when the
                                // work order type allows multi-level structures; the line's
                                // quantity becomes the batch for scaling.
                                result.Append(CopyLines(destLine.Item.DefaultBOM, destBom, workOrderLine, destLine.Quantity, level + 1, null, destLine.Id));
                            }
                        }
                        else if (IsPurchaseWithStock(destLine))
                        {
                            if (workOrderType.UseReserveComponents)
                            {
                                // Purchased items with stock get a warehouse reservation only when
                                // the work order type asks for automatic reservation.
                                result.Append(CreateReservation(destLine)); //Automatyczne Tworzenie Rezerwacji dla składników
                            }
                        }

                        break;
                    }
            }

            return result;
        }

        private static BOMLine CreateCopyAsNew(BOMLine sourceLine)
        {
            BOMLine destLine = new BOMLine();
            DbObject<BOMLine>.Adapter.CopyObject(sourceLine, destLine);
            // The Id is replaced so the copy does not carry the source line's identity.
            destLine.Id = DbObject.ZeroId;

            return destLine;
        }

        private static void CopyChildObjects(RoutingLine sourceRoutingLine, RoutingLine destRoutingLine)
        {
            // Norms, operations and features are copied from the source routing record to the
            // copy.
            Norm.CopyNorms(sourceRoutingLine, destRoutingLine);

            Operation.CopyOperations(sourceRoutingLine, destRoutingLine);

            MRPBase<BOMLine>.CopyFeatures(sourceRoutingLine, destRoutingLine, false);
        }

        private static bool IsPhantomWithBom(BOMLine line)
        {
            // True only for phantom lines whose item has a phantom structure.
            return line.IsPhantomLine && line.Item.PhantomBOM != null;
        }

        private static bool IsManufacureWithBom(BOMLine line)
        {
            // True only for issue lines of manufactured items that have a default structure.
            return line.IsIssueLine && line.Item.Type == ItemType.Manufacture && line.Item.DefaultBOM != null;
        }

        private static bool IsPurchaseWithStock(BOMLine line)
        {
            // True only for issue lines of purchased items with positive default stock.
            return line.IsIssueLine && line.Item.Type == ItemType.Purchase && line.Item.DefaultStockQty > 0.0m;
        }

        private static Result CreateReservation(BOMLine line)
        {
            // qty is the shortfall of stock against the planned issue, so the amount reserved is
            // the smaller of the two: plan 10 with stock 4 reserves 4, and plan 3 with stock 4
            // reserves 3.
            decimal qty = line.Item.DefaultStockQty >= line.IssuePlanQty ? 0.0m : line.IssuePlanQty - line.Item.DefaultStockQty;

            return BOMLineRes.CreateReservation(line, line.IssuePlanQty - qty, LineResType.Warehouse);
        }

        /// <summary>
        /// Metoda wykorzystywana przy „programowym” dodawaniu składnika do struktury.
        /// </summary>
        /// <param name="bom"></param>
        /// <param name="bomLine"></param>
        /// <param name="useMultiLevel"></param>
        /// <returns></returns>
        public static Result AddTreeLine(IBOM bom, BOMLine bomLine, bool useMultiLevel)
        {
            // Only the listed fields are carried over; the line type is worked out again from the
            // item, and the given line object itself is not saved.
            return AddTreeLine(bom, bomLine.Item, bomLine.WorkOrderLine, bomLine.ParentId, bomLine.Level, bomLine.Quantity, bomLine.Scrap,
                bomLine.Input, bomLine.Output, useMultiLevel);
        }

        /// <summary>
        /// Metoda wykorzystywana przy „programowym” dodawaniu składnika do struktury.
        /// </summary>
        /// <param name="bom"></param>
        /// <param name="item"></param>
        /// <param name="workOrderLine"></param>
        /// <param name="parentLineId"></param>
        /// <param name="level"></param>
        /// <param name="quantity"></param>
        /// <param name="scrap"></param>
        /// <param name="input"></param>
        /// <param name="output"></param>
        /// <param name="useMultiLevel"></param>
        /// <returns></returns>
        public static Result AddTreeLine(IBOM bom, Item item, WorkOrderLine workOrderLine, int? parentLineId, int level, decimal quantity, decimal scrap, bool input, bool output, bool useMultiLevel)
        {
            // The new line is numbered one past the highest LineNr already in this structure.
            int lineNr = Where(bl => bl.BOMId == bom.Id).Max(bl => bl.LineNr);
            lineNr++;
            // Phantom items become phantom lines and every other item type becomes an issue line.
            BOMLine newLine = new BOMLine(bom)
            {
                BOMId = bom.Id,
                LineNr = lineNr,
                ParentId = parentLineId,
                Item = item,
                Quantity = quantity,
                Scrap = scrap,
                Input = input,
                Output = output,
                WorkOrderLineId = workOrderLine?.Id,
                Level = level,
                Type = item.Type == ItemType.Phantom ? BOMLineType.PhantomLine : BOMLineType.IssueLine                
            };
            Result result = newLine.Save();
            if (result.Succeed)
            {
                result.AddInfo("Dodano składnik " + item.Shortcut + " do struktury " + bom.Shortcut);

                // Children are copied from the item's default structure only when it is
                // manufactured and has a structure, and when both the caller and the structure
                // allow multi-level trees.
                if (item.Type == ItemType.Manufacture && item.DefaultBOM != null && useMultiLevel && bom.MultiLevelBOM)
                {
                    //Dzieci
                    result.Append(CopyLines(item.DefaultBOM, bom, workOrderLine, quantity, level + 1, null, newLine.Id));
                }
            }

            // The structure is reloaded even when the save failed, so its in-memory lines match
            // the database.
            bom.Reload(true);

            return result;
        }

        /// <summary>
        /// Metoda wykorzystywana przy „programowym” usunięciu składnika do struktury.
        /// </summary>
        /// <param name="bomLine"></param>
        /// <returns></returns>
        public static Result DeleteTreeLine(BOMLine bomLine)
        {
            Result result = new Result();

            // Children are deleted depth-first before their parent; a failing child adds its
            // errors, but the deletion still goes on.
            if (bomLine.Children.Any())
            {
                foreach (BOMLine child in bomLine.Children)
                {
                    result.Append(DeleteTreeLine(child));
                }
            }

            // Routing lines are deleted through the routing record that shares their Id; other
            // lines are deleted through the BOMLine record. A missing record is skipped.
            IMrpObject ln = bomLine.IsRoutingLine ? (IMrpObject)DbObject<RoutingLine>.Get(bomLine.Id) : Get(bomLine.Id);
            if (ln != null)
            {
                Result rs = ln.Delete();
                if (rs.Succeed)
                {
                    rs.AddInfo("Składnik " + ln.Shortcut + " został usunięty!");
                }
                result.Append(rs);
            }
            return result;
        }

        /// <summary>
        /// Używa zmiennego (jeżeli jest na magazynie) w procesie wydania materiału.
        /// </summary>
        /// <returns></returns>
        public Result UseSubstitute()
        {
            // Tries the substitutes in order and switches to the first one whose stock covers
            // ToIssueQty * Factor; for example 4 to issue with factor 2 needs stock of at least 8.
            // Nothing is saved here.
            Result result = new Result();
            foreach (SubstituteItem substituteItem in Item.Substitutes)
            {
                decimal quantity = ToIssueQty * substituteItem.Factor;

                // A substitute without enough stock is skipped; when none qualifies, the item and
                // the quantities stay unchanged and the result has no info.
                if (!(substituteItem.Substitute.StockQty >= quantity))
                    continue;

                Item = substituteItem.Substitute;

                // Both the planned quantity and the quantity to issue are converted by the same
                // factor, to be measured in the substitute.
                Quantity *= substituteItem.Factor;
                ToIssueQty = quantity;

                result.AddInfo("Zastosowano Zamiennik " + substituteItem.Substitute.Shortcut);
                break;
            }

            return result;
        }

        /// <summary>
        /// Pobiera wartość ilości z cechy, jeżeli taka istnieje dla danego typu zlecenia.
        /// </summary>
        /// <returns></returns>
        public decimal? GetToIssueQty()
        {
            // Without an output-quantity feature definition on the work order type this returns
            // null; otherwise it returns the line's value for that feature as a decimal.
            Worm.Features.FeatureDef outputQuantityFdef = WorkOrder.WorkOrderType.OutputQuantityFDef;
            return outputQuantityFdef == null ? null : (decimal?)Features[outputQuantityFdef].GetValue<decimal>();
        }

        /// <summary>
        /// Lista składników BOM zależna od typu.
        /// </summary>
        /// <param name="bom"></param>
        /// <param name="lineType"></param>
        /// <returns></returns>
        public static DbSet<BOMLine> Load(WorkOrderBOM bom, BOMLineType lineType)
        {
            // Every loaded line has its owning structure set to the given bom, so they do not look
            // it up again.
            return Where(bl => bl.BOMId == bom.Id && bl.Type == lineType).OnLoad(bl => bl._bom = bom).Load();
        }

        /// <see cref="M:Worm.DbObject.NotifyOnAfterSave" />
        protected override void OnAfterSave(Result result)
        {
            // Routing and instrumentation lines send a change notice for their specific line type
            // before the base after-save handling runs.
            switch (Type)
            {
                case BOMLineType.RoutingLine:
                    this.NotifyLineChanged<RoutingLine>();
                    break;

                case BOMLineType.InstrumentationLine:
                    this.NotifyLineChanged<InstrumentationLine>();
                    break;
            }

            base.OnAfterSave(result);
        }
    }
}
