/*
 * Supplies a cached, read-only row for each BOM item line of type 1 and status 1. Each row belongs
 * to a type-2 BOM whose work order line and work order have status 1 and whose work order is in
 * state 2. A query per SQL dialect joins these tables and the document type matched by work order
 * name, picking its input or output store id by the line's input flag. Foreign objects are
 * resolved lazily from the stored Ids and cached until Clear. Properties without DbField
 * (IssueDate, LotIssues, the to-issue quantities, StockQty) hold what is entered for an issue, and
 * GetBOMLine carries them onto the stored BOM line. The first read of Store resolves a store
 * through SetStore, which also fills StockQty.
 */
using System;
using Worm;
using Worm.Features;
using Hydra.Enova;

namespace Lorvirix.Manufacture.Business
{
    // The table is cached and flagged read-only; GetBOMLine is the way this row's values reach a
    // writable line.
    [DbTable("BL", "(BL.Status = 1) AND (BL.Type IN (1))", TableFlags.IsCached | TableFlags.IsReadOnly)]
    [DbCustomQuery(QueryType.Select, "SELECT {0} * FROM (SELECT BL.Id, BL.Status, BL.Type, WO.Id as WorkOrderId, WO.WorkOrderState, WO.StartDate, WO.EndDate, " +
                                 " WO.RequiredDate as WorkOrderRequiredDate, WOI.RequiredDate AS WorkOrderLineRequiredDate, WOI.Id As WorkOrderLineId, WOI.ItemId as ProductId, BOM.Id as BOMId, " +
                                 " BL.ItemNr as LineNr, BL.ItemId AS ComponentId, BL.Quantity, BL.Scrap, " +
                                 " BL.IssueQty, BL.Um, BL.Description, BL.ItemInput as Input, BL.ItemOutput as Output, BL.Level, " +
                                 " CASE WHEN BL.ItemInput = 1 THEN DT.InputStoreId ELSE DT.OutputStoreId END AS StoreId " +
                                 " FROM Manufacture.BOMItem AS BL " +
                                 " INNER JOIN Manufacture.BOM AS BOM ON BL.BOMId = BOM.Id AND BOM.Type = 2 AND BOM.Status = 1 " +
                                 " INNER JOIN Manufacture.WorkOrderItem AS WOI ON WOI.Id = BL.WorkOrderLineId AND WOI.Status = 1 " +
                                 " INNER JOIN Manufacture.WorkOrder AS WO ON WOI.WorkOrderId = WO.Id AND WO.Status = 1 AND WO.WorkOrderState = 2 " +
                                 " LEFT OUTER JOIN Manufacture.DocumentType AS DT ON DT.WorkOrderName = WO.Name) AS BL {1}", "MsSql")]
    [DbCustomQuery(QueryType.Select, "SELECT * FROM (SELECT BL.Id, BL.Status, BL.Type, WO.Id as WorkOrderId, WO.WorkOrderState, WO.StartDate, WO.EndDate, " +
                                " WO.RequiredDate as WorkOrderRequiredDate, WOI.RequiredDate AS WorkOrderLineRequiredDate, WOI.Id As WorkOrderLineId, WOI.ItemId as ProductId, BOM.Id as BOMId, " +
                                " BL.ItemNr as LineNr, BL.ItemId AS ComponentId, BL.Quantity, BL.Scrap, " +
                                " BL.IssueQty, BL.Um, BL.Description, BL.ItemInput as Input, BL.ItemOutput as Output, BL.Level, " +
                                " CASE WHEN BL.ItemInput = 1 THEN DT.InputStoreId ELSE DT.OutputStoreId END AS StoreId " +
                                " FROM Manufacture_BOMItem AS BL " +
                                " INNER JOIN Manufacture_BOM AS BOM ON BL.BOMId = BOM.Id AND BOM.Type = 2 AND BOM.Status = 1 " +
                                " INNER JOIN Manufacture_WorkOrderItem AS WOI ON WOI.Id = BL.WorkOrderLineId AND WOI.Status = 1 " +
                                " INNER JOIN Manufacture_WorkOrder AS WO ON WOI.WorkOrderId = WO.Id AND WO.Status = 1 AND WO.WorkOrderState = 2 " +
                                " LEFT OUTER JOIN Manufacture_DocumentType AS DT ON DT.WorkOrderName = WO.Name) AS BL {1} {0}", "MySql")]
    public class IssueLine : DbObject<IssueLine>, IFeaturable
    {
        #region Fields

        private WorkOrderBOM _bom;
        private WorkOrder _workOrder;
        private WorkOrderLine _workOrderLine;
        private Item _product;
        private Item _component;
        private Store _store;
        private FeatureSet _features;

        #endregion

        #region Properties

        [DbField]
        public Int32 WorkOrderId { get; set; }

        [DbField]
        public WorkOrderState WorkOrderState { get; set; }

        [DbField]
        public DateTime StartDate { get; set; }

        [DbField]
        public DateTime EndDate { get; set; }

        [DbField]
        public DateTime WorkOrderRequiredDate { get; set; }

        [DbField]
        public DateTime WorkOrderLineRequiredDate { get; set; }

        [DbField]
        public Int32 WorkOrderLineId { get; set; }

        [DbField]
        public Int32 ProductId { get; set; }

        [DbField]
        public Int32 BOMId { get; set; }

        [DbField]
        public Int32 LineNr { get; set; }

        [DbField]
        public Int32 ComponentId { get; set; }

        // Not a stored column; it defaults to the database's current time when the row object is
        // built.
        public DateTime IssueDate { get; set; } = Factory.DbNow;

        [DbField]
        public decimal Quantity { get; set; }

        [DbField]
        public decimal Scrap { get; set; }

        [DbField]
        public decimal IssueQty { get; set; }

        [DbField]
        public String Um { get; set; }

        [DbField(255)]
        public String Description { get; set; }

        [DbField]
        public Boolean Input { get; set; }

        [DbField]
        public Boolean Output { get; set; }

        [DbField]
        public Int32 Level { get; set; }

        [DbField(FieldFlags.Nullable)]
        public Int32? StoreId { get; set; }

        public WorkOrderBOM BOM
        {
            get { return (_bom ?? (_bom = DbObject<WorkOrderBOM>.GetOrCreate(BOMId))); }
        }

        public WorkOrder WorkOrder
        {
            get { return (_workOrder ?? (_workOrder = DbObject<WorkOrder>.GetOrCreate(WorkOrderId))); }
        }

        public WorkOrderLine WorkOrderLine
        {
            get { return (_workOrderLine ?? (_workOrderLine = DbObject<WorkOrderLine>.GetOrCreate(WorkOrderLineId))); }
        }

        public Item Product
        {
            get { return (_product ?? (_product = DbObject<Item>.GetOrCreate(ProductId))); }
        }

        public Item Component
        {
            get { return (_component ?? (_component = DbObject<Item>.GetOrCreate(ComponentId))); }
            set
            {
                _component = value;
                ComponentId = _component == null ? ZeroId : _component.Id;
            }
        }

        // Lot issues chosen for this line; the set starts empty and GetBOMLine passes it on.
        public DbSet<LotIssue> LotIssues { get; set; } = new DbSet<LotIssue>();

        public decimal IssuePlanQty
        {
            // Scrap is a percentage of Quantity: 20 with scrap 5 gives 20 + 100/100 = 21.
            get { return Quantity + (Quantity * Scrap) / 100; }
        }

        // Entered amounts, not read by the query; GetBOMLine copies them onto the BOM line.
        public decimal ToIssueQty { get; set; }
        public decimal ToIssueScrapQty { get; set; }
        // Stock of the component in the current store, refreshed whenever a store is set.
        public decimal StockQty { get; set; }

        public Store Store
        {
            get
            {
                // While no store is found, every read runs the lookup again.
                if (_store == null)
                    SetStore();

                return _store;
            }
            set
            {
                _store = value;
                // Setting null leaves the previous StockQty unchanged.
                if (_store != null)
                    StockQty = Component.GetStock(_store);
            }
        }

        public void SetStore()
        {
            // The work order type's stores are used only when the row belongs to a work order line
            // and the module is not set to use the default issue store; otherwise the component's
            // own store is taken.
            if (WorkOrderLineId != ZeroId && !ManufactureModule.Settings.UseDefaultStoreToIssue)
            {
                string wrkName = WorkOrderLine.WorkOrderName;
                // The type is matched by the work order name stored on the work order line.
                WorkOrderType workOrderType =
                    DbObject<WorkOrderType>.GetOrCreate(wot => wot.WorkOrderName == wrkName);

                // Input and output lines take different stores of the work order type.
                _store = Input ? workOrderType.OutputStore : workOrderType.InputStore;
            }
            else
                _store = Component.Store;

            if (_store != null)
                StockQty = Component.GetStock(_store);
        }

        #endregion

        #region Methods

        public FeatureSet Features
        {
            get
            {
                // The feature set is created once, but its context is reset to this row on every
                // read.
                if (_features == null) _features = new FeatureSet(this);
                _features.SetContext(this);
                return _features;
            }
        }

        public override void Clear()
        {
            base.Clear();
            _store = null;
            _component = null;
            _product = null;
            _workOrder = null;
            _workOrderLine = null;
            _bom = null;
        }

        // The stored BOM line with this Id, read afresh so it saves as that line, carrying this view
        // row's planned issue amounts, lots and resolved store; reading Store here may trigger the store lookup.
        public BOMLine GetBOMLine()
        {
            var line = new BOMLine();
            line.Load(Id, true);
            line.ItemId = ComponentId;
            line.WorkOrderLineId = WorkOrderLineId;
            line.LineNr = LineNr;
            line.Quantity = Quantity;
            line.Scrap = Scrap;
            line.Um = Um;
            line.Description = Description;
            line.Input = Input;
            line.Output = Output;
            // The copy is always typed as an issue line, whatever type the loaded line held.
            line.Type = BOMLineType.IssueLine;
            line.IssueQty = IssueQty;
            line.ToIssueQty = ToIssueQty;
            line.ToIssueScrapQty = ToIssueScrapQty;
            line.IssueDate = IssueDate;
            line.LotIssues = LotIssues;
            line.BOMId = BOMId;
            line.Store = Store;
            return line;
        }

        #endregion
    }
}
