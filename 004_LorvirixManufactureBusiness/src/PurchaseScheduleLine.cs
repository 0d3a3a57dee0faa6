/*
 * Holds one purchase plan line of a master schedule for one item and derives costs, open order,
 * stock and to-order quantities from the schedule's dates. Related objects such as the schedule,
 * parent manufacture line, contractor, issues and previous-period lines are fetched lazily and
 * cached in fields that Clear resets. Saving or deleting a line can push the summed plan quantity
 * of all lines for the same item and schedule onto the item's Component. When the schedule
 * includes earlier periods, SetToOrderQty walks the same item's lines in previous schedules to
 * roll stock forward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hydra.Enova;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    [DbTable( @"MasterScheduleLine", Condition = @"(ScheduleType IN (2))" )]
    public class PurchaseScheduleLine : ScheduleLineBase<PurchaseScheduleLine>
    {
        #region Fields

        private decimal _planToDoQty;
        private ManufactureScheduleLine _manufactureScheduleLine;
        private DbSet<Link<ManufactureScheduleLine, PurchaseScheduleLine>> _manufactureScheduleLines;
        private Contractor _contractor;

        #endregion

        #region Constructors & Destructors

        public PurchaseScheduleLine()
        {
            ScheduleType = ScheduleType.PurchaseSchedule;
        }

        #endregion

        #region Properties

        [DbField( "PlanToDoQty", 22, 6 )]
        public decimal PlanToDoQty
        {
            get
            {
                return _planToDoQty;
            }
            set
            {
                _planToDoQty = value;
                OnPropertyChanged( "PlanToDoQty" );
            }
        }

        public ManufactureScheduleLine ManufactureScheduleLine
        {
            get
            {
                // Resolved from ParentId; the setter only replaces the cache and leaves ParentId
                // unchanged.
                return _manufactureScheduleLine = _manufactureScheduleLine ?? GetOrCreate<ManufactureScheduleLine>( ParentId );
            }
            set
            {
                _manufactureScheduleLine = value;
            }
        }

        public DbSet<Link<ManufactureScheduleLine, PurchaseScheduleLine>> MasterScheduleLinks
        {
            get
            {
                // Link rows where this line is the child of a master schedule line, filtered by
                // both business object types and ChildId; loaded once and cached.
                return _manufactureScheduleLines = _manufactureScheduleLines ?? Where<Link<ManufactureScheduleLine, PurchaseScheduleLine>>( l => l.BusinessObjectParent == BusinessObject.MasterScheduleLine && l.BusinessObjectChild == BusinessObject.PurchaseScheduleLine && l.ChildId == Id ).Load();
            }
        }

        public MasterSchedule MasterSchedule
        {
            get
            {
                return _masterSchedule = _masterSchedule ?? GetOrCreate<MasterSchedule>( MasterScheduleId );
            }
            set
            {
                // Assigning a schedule also copies its DateFrom into DateInterval and its UnitId,
                // so the line follows the schedule's period and unit; null only resets
                // MasterScheduleId to ZeroId.
                _masterSchedule = value;
                if( _masterSchedule != null )
                {
                    MasterScheduleId = _masterSchedule.Id;
                    DateInterval = _masterSchedule.DateFrom;
                    UnitId = _masterSchedule.UnitId;
                }
                else
                    MasterScheduleId = ZeroId;
            }
        }

        public Contractor Contractor
        {
            get
            {
                return _contractor = _contractor ?? GetOrCreate<Contractor>( SupplierId );
            }
            set
            {
                _contractor = value;
                // Null clears SupplierId to NullId, not to ZeroId as the MasterSchedule setter
                // does.
                SupplierId = _contractor != null ? _contractor.Id : NullId;
            }
        }

        public bool ExistsBOM
        {
            get
            {
                return Item.BOMs.Any();
            }
        }

        public bool IsPlan { get; set; }

        #endregion

        private DbSet<WorkOrderIssue> _issues;

        public DbSet<WorkOrderIssue> WorkOrderIssues
        {
            get
            {
                // Issues for the item, with DateInterval used as both the start and the end of the
                // date range.
                return _issues = _issues ?? WorkOrderIssue.Load( ItemId, DateInterval, DateInterval );
            }
        }

        public decimal IssuePuchaseCost
        {
            get
            {
                return IssueQty * Item.ArticlePurchasePrice;
            }
        }

        public decimal IssueQty
        {
            get
            {
                // Work orders starting between the schedule's StartDate and EndDate inclusive are
                // collected first. Input issues of this item on those orders are then summed as
                // IssueQty plus IssueScrapQty, with the provider's null function turning an empty
                // sum into 0.
                var dateFrom = MasterSchedule.StartDate;
                var dateTo = MasterSchedule.EndDate;
                var orderIds = DbObject.Where<WorkOrder>( wo => wo.StartDate >= dateFrom && wo.StartDate <= dateTo ).GetVector<int>( "Id" );
                return DbObject.WhereIn<WorkOrderIssue>( iss => iss.WorkOrderId, orderIds ).Where( iss => iss.Input && iss.ItemId == ItemId ).GetScalar<decimal>( Provider.IsNullFunction + "(SUM(IssueQty+IssueScrapQty),0)" );
            }
        }

        public decimal PlanPurchaseCost
        {
            get
            {
                return PlanQty * Item.ArticlePurchasePrice;
            }
        }

        public decimal PlanBaseCost
        {
            get
            {
                return PlanQty * Item.ArticleBasePrice;
            }
        }

        public decimal EstimatedCost
        {
            get
            {
                return PlanQty * LinePrice;
            }
        }

        public decimal LinePrice
        {
            get
            {
                return GetLinePrice( Item );
            }
        }

        public decimal PlanItemBaseCost
        {
            get
            {
                return PlanQty * Item.BasePrice;
            }
        }

        public decimal PurchaseOrderQty
        {
            get
            {
                decimal sum = Convert.ToDecimal( Item.PurchaseOrderLines.Where( prl => prl.Term <= MasterSchedule.DateTo ).Sum( prl => prl.ToDoQty ) );
                return CalcQty( sum );
            }
        }

        public decimal PurchaseOrderQtyInPeriod
        {
            get
            {
                // Same as PurchaseOrderQty, but also requires Term on or after DateFrom, so only
                // orders due inside the schedule period count.
                decimal sum = Convert.ToDecimal( Item.PurchaseOrderLines.Where( prl => prl.Term <= MasterSchedule.DateTo && prl.Term >= MasterSchedule.DateFrom ).Sum( prl => prl.ToDoQty ) );
                return CalcQty( sum );
            }
        }

        public decimal PeriodStockQty
        {
            get
            {
                // Adds each previous-period line's net change (period order quantity minus planned
                // demand) to default stock without clamping, unlike CalcStockQty, which stops the
                // running stock at zero.
                return Item.DefaultStockQty + PreviousPeriodLines.Sum( pl => -pl.PlanToDoQty + pl.PurchaseOrderQtyInPeriod );
            }
        }

        private decimal CalcQty( decimal value )
        {
            return Item.Article.CalcQuantity( value, Um );
        }

        public decimal ToDoQty
        {
            get
            {
                return _toDoQty;
            }
            set
            {
                _toDoQty = value;
            }
        }

        public decimal PlanQty
        {
            get
            {
                return _planQty;
            }
            set
            {
                Set( ref _planQty, value );
            }
        }

        private DbSet<PurchaseScheduleLine> _previousPeriodLines;

        public DbSet<PurchaseScheduleLine> PreviousPeriodLines
        {
            get
            {
                return _previousPeriodLines = _previousPeriodLines ?? LoadPreviousPeriodLines();
            }
        }

        public Result SetComponentPurchaseScheduleQty()
        {
            var result = new Result();
            // Sums PlanQty over every saved line with the same item and master schedule, not just
            // this one, defaulting to 0 when none match.
            var planSum = DbObject.Where<PurchaseScheduleLine>( line => line.ItemId == ItemId && line.MasterScheduleId == MasterScheduleId ).GetScalar<decimal>( Provider.IsNullFunction + "(SUM(PlanQty),0)" );
            var component = Get<Component>( ItemId );
            if( component != null )
            {
                component.PurchaseScheduleQty = planSum;
                var issue = IssueQty;
                // To-do is the plan sum minus the issued quantity, floored at zero: plan 40 and
                // issued 15 give 25, while issued 50 gives 0.
                component.PurchaseScheduleToDoQty = ( planSum - issue > decimal.Zero ) ? ( planSum - issue ) : decimal.Zero;
                // Saved without validation; the info message is added only when that save
                // succeeds. When no Component exists for ItemId, the empty Result is returned
                // unchanged.
                result = component.SaveWithoutValidate();
                if( result.Succeed )
                    result.AddInfo( $"Zaktualizowano zapotrzebowanie dla indeksu {component.Shortcut} do ilości {planSum:n4}" );
            }
            return result;
        }

        #region Overrided Methods

        protected override void OnAfterSave( Result result )
        {
            base.OnAfterSave( result );

            // Runs only after a successful base save, with the module setting enabled and the
            // schedule marked default; the component update's result is appended to the save
            // result.
            if( result.Succeed && ManufactureModule.Settings.UpdateComponentFromPurchaseScheduleLine && MasterSchedule.IsDefault )
                result.Append( SetComponentPurchaseScheduleQty() );
        }

        protected override void OnAfterDelete( Result result )
        {
            base.OnAfterDelete( result );
            // Same component refresh after a delete, so the Component's plan sum is recomputed
            // from the lines the query finds once the base delete has run.
            if( result.Succeed && ManufactureModule.Settings.UpdateComponentFromPurchaseScheduleLine && MasterSchedule.IsDefault )
                result.Append( SetComponentPurchaseScheduleQty() );
        }

        #endregion

        #region Public Methods

        public override void Clear()
        {
            // Drops every cached related object so the next access reloads it, and raises change
            // notifications for Contractor, Item and MasterSchedule.
            base.Clear();
            _contractor = null;
            _issues = null;
            _item = null;
            _manufactureScheduleLine = null;
            _masterSchedule = null;
            _previousPeriodLines = null;
            OnPropertyChanged( "Contractor" );
            OnPropertyChanged( "Item" );
            OnPropertyChanged( "MasterSchedule" );
        }

        public void AddParentLink( ManufactureScheduleLine parent, decimal childQty, decimal? parentQty = null )
        {
            if( LinkBase<Link>.ExistsLink( BusinessObject.MasterScheduleLine, BusinessObject.PurchaseScheduleLine, parent.Id, Id ) )
                return;

            LinkBase<Link>.CreateLink<Link<ManufactureScheduleLine, PurchaseScheduleLine>>( BusinessObject.MasterScheduleLine, BusinessObject.PurchaseScheduleLine, parent.Id, Id, parentQty ?? parent.ToDoQty, childQty );
        }

        public void ClearParents()
        {
            // Deletes every Link row where this line is the child, whatever the parent's type.
            DbObject.Where<Link>( l => l.BusinessObjectChild == BusinessObject.PurchaseScheduleLine && l.ChildId == Id ).Delete();
        }

        public static void ClearParents( IEnumerable<int> childIds )
        {
            // Same deletion for many lines at once, matched by child type and the given ids.
            DbObject.Where<Link>( l => l.BusinessObjectChild == BusinessObject.PurchaseScheduleLine ).And().WhereIn( l => l.ChildId, childIds ).Delete();
        }

        #endregion Public Methods

        #region Static Methods

        public static DbSet<PurchaseScheduleLine> Load( ManufactureScheduleLine maufactureLine )
        {
            // Presets the parent on each loaded line so ManufactureScheduleLine does not fetch it
            // again.
            return DbObject.Where<PurchaseScheduleLine>( p => p.ParentId == maufactureLine.Id ).OnLoad( psl =>
            {
                psl._manufactureScheduleLine = maufactureLine;
            } ).Load();
        }

        public override string ToString()
        {
            if( Item == null )
                return base.ToString();
            return Item.Shortcut;
        }

        #endregion Static Methods

        public void SetToOrderQty()
        {
            var stockQty = GetStock();
            var purchaseOrderQty = default( decimal );
            // Open order quantity counts only when the module setting is on. A schedule that
            // includes earlier periods uses only orders due within its own period; any other
            // schedule uses all orders due by its end date.
            if( ManufactureModule.Settings.UseManufacturePurchaseOrderQty )
                purchaseOrderQty = MasterSchedule.InculdeInNextPeriod ? PurchaseOrderQtyInPeriod : PurchaseOrderQty;
            // Demand minus stock minus open orders, floored at zero: plan 100, stock 30 and orders
            // 50 give 20, while orders 80 give 0.
            var result = PlanToDoQty - stockQty - purchaseOrderQty;
            ToDoQty = ( result > decimal.Zero ) ? result : decimal.Zero;
        }

        private decimal GetStock()
        {
            if( !MasterSchedule.InculdeInNextPeriod )
                return Item.DefaultStockQty;
            return CalcStockQty();
        }

        private decimal CalcStockQty()
        {
            var stockQty = Item.DefaultStockQty;
            // Walks previous-period lines oldest first by schedule DateFrom. Each step adds period
            // orders and subtracts planned demand, and a negative running stock is raised back to
            // zero by adding the shortfall. For example, stock 10, plan 15 and orders 3 give -2,
            // which is kept as 0; a following plan 4 and orders 6 then give 2.
            foreach( var psl in PreviousPeriodLines.OrderBy( pl => pl.MasterSchedule.DateFrom ) )
            {
                var nextStock = -psl.PlanToDoQty + psl.PurchaseOrderQtyInPeriod + stockQty;
                var missingQty = nextStock < decimal.Zero ? -nextStock : decimal.Zero;
                stockQty = nextStock + missingQty;
            }
            return stockQty;
        }

        private DbSet<PurchaseScheduleLine> LoadPreviousPeriodLines()
        {
            // Lines for this item in any schedule listed in MasterSchedule.PreviousSchedules.
            return DbObject.WhereIn<PurchaseScheduleLine>( psl => psl.MasterScheduleId, MasterSchedule.PreviousSchedules.Select( ps => ps.Id ) )
                .Where( psl => psl.ItemId == ItemId ).Load();
        }
    }
}
