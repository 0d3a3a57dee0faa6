using System;
using Worm;
using Worm.Core;
using System.Linq;
using System.ComponentModel;
using System.Linq.Expressions;
namespace Lorvirix.Manufacture.Business
{
    public abstract class LaborWorker : IWorker<IDbObject>, IComparable<LaborWorker>, IComparable
    {
        /// <summary>
        /// Object the quantities belong to. Its runtime type must match _laborWorkerType, or ILabor
        /// for the default branches, because the getters cast it with 'as' and dereference the
        /// result.
        /// </summary>
        internal IDbObject _context;
        protected internal string _shortcut;
        /// <summary>
        /// Selects which branch the All* getters use to scope their commands.
        /// </summary>
        internal LaborWorkerType _laborWorkerType;
        /// <summary>
        /// Null means not yet computed. After the first read these caches hold the SUM result and
        /// are never requeried.
        /// </summary>
        decimal? _planQty;
        decimal? _manufactureQty;
        /// <summary>
        /// Protected so subclasses overriding LaborQty can read or preset the cached value.
        /// </summary>
        protected decimal? _laborQty;
        decimal? _toDoQty;
        IDbObjectCommand<WorkOrderLabor> _allLabors;
        /// <summary>
        /// Subclass-supplied predicate applied on top of AllLabors before summing LaborQty.
        /// RoutingFilter and ManufactureFilter play the same role for their commands.
        /// </summary>
        protected abstract Expression<Func<WorkOrderLabor, bool>> LaborFilter { get; }
        IDbObjectCommand<RoutingLine> _allRoutings;
        IDbObjectCommand<Manufacture> _allManufacture;
        protected abstract Expression<Func<RoutingLine, bool>> RoutingFilter { get; }
        protected abstract Expression<Func<Manufacture, bool>> ManufactureFilter { get; }

        /// <summary>
        /// Sum of Quantity over the routing lines in AllRoutings that pass RoutingFilter.
        /// </summary>
        [Description("Ilość planowana")]
        public decimal? PlanQty
        {
            get
            {
                return _planQty ?? (_planQty = AllRoutings.Where(RoutingFilter).GetScalar<decimal>("SUM(Quantity)"));
            }
        }

        [Description("Ilość planowana z pozycji planu")]
        public decimal? ManufactureQty
        {
            get
            {
                // Sum of PlanQty over AllManufacture filtered by ManufactureFilter.
                return _manufactureQty ?? (_manufactureQty = AllManufacture.Where(ManufactureFilter).GetScalar<decimal>("SUM(PlanQty)"));
            }
        }

        [Description("Ilość wykonana")]
        public virtual decimal? LaborQty
        {
            get
            {
                // Sum of LaborQty over AllLabors filtered by LaborFilter.
                return _laborQty ?? (_laborQty = AllLabors.Where(LaborFilter).GetScalar<decimal>("SUM(LaborQty)"));
            }
        }

        IDbObjectCommand<WorkOrderLabor> AllLabors
        {
            get
            {
                // Once built, the command is reused, so a change of _context after the first read
                // has no effect.
                if (_allLabors != null) return _allLabors;
                var labors = _context as ILabor;
                switch (_laborWorkerType)
                {
                    case LaborWorkerType.SalesOrder:
                        var soId = (_context as SalesOrder).Id;
                        // Collects the distinct WorkOrderItemID values linked to this sales order,
                        // then selects labor records whose WorkOrderLineId is in that set.
                        _allLabors = DbObject<WorkOrderLabor>.WhereIn(wl => wl.WorkOrderLineId,
                            DbObject<SalesOrderLink>.Where(lnk => lnk.SalesOrderId == soId)
                                .GetVector<int>("WorkOrderItemID").Distinct());
                        break;
                    case LaborWorkerType.SalesOrderLine:
                        var solId = (_context as SalesOrderLine).Id;
                        _allLabors = DbObject<WorkOrderLabor>.WhereIn(wl => wl.WorkOrderLineId, DbObject<SalesOrderLink>
                            .Where(lnk => lnk.SalesOrderLineId == solId)
                            .GetVector<int>("WorkOrderItemID").Distinct());
                        break;
                    // Any other worker type takes the labor command exposed by the context through
                    // ILabor.
                    default:
                        _allLabors = labors.LaborsCommand;
                        break;
                }
                return _allLabors;
            }
        }

        /// <summary>
        /// Lifted subtraction, for example plan 100 minus labor 30 gives 70. The first read runs
        /// both underlying queries.
        /// </summary>
        [Description("Ilość do wykonania")]
        public decimal? ToDoQty => _toDoQty ?? (_toDoQty = PlanQty - LaborQty);

        public IDbObjectCommand<RoutingLine> AllRoutings
        {
            get
            {
                // Uses the same scoping as AllLabors: link-table lookup for sales order types,
                // otherwise the context's own RoutingLinesCommand.
                if (_allRoutings != null) return _allRoutings;
                var labors = _context as ILabor;
                switch (_laborWorkerType)
                {
                    case LaborWorkerType.SalesOrder:
                        var soId = (_context as SalesOrder).Id;
                        _allRoutings = DbObject<RoutingLine>.WhereIn(wl => wl.WorkOrderLineId,
                            DbObject<SalesOrderLink>.Where(lnk => lnk.SalesOrderId == soId)
                                .GetVector<int?>("WorkOrderItemID").Distinct());
                        break;
                    case LaborWorkerType.SalesOrderLine:
                        var solId = (_context as SalesOrderLine).Id;
                        _allRoutings = DbObject<RoutingLine>.WhereIn(wl => wl.WorkOrderLineId, DbObject<SalesOrderLink>
                            .Where(lnk => lnk.SalesOrderLineId == solId)
                            .GetVector<int?>("WorkOrderItemID").Distinct());
                        break;
                    default:
                        _allRoutings = labors.RoutingLinesCommand;
                        break;
                }
                return _allRoutings;
            }
        }

        public IDbObjectCommand<Manufacture> AllManufacture
        {
            get
            {
                if (_allManufacture != null) return _allManufacture;
                // Unlike the other getters, there is no default branch. For a worker type outside
                // these four cases no command is built, and the getter returns null without
                // caching anything.
                switch (_laborWorkerType)
                {
                    case LaborWorkerType.SalesOrder:
                        var soId = (_context as SalesOrder).Id;
                        _allManufacture = DbObject<Manufacture>.WhereIn(wl => wl.WorkOrderLineId,
                            DbObject<SalesOrderLink>.Where(lnk => lnk.SalesOrderId == soId)
                                .GetVector<int?>("WorkOrderItemID").Distinct());
                        break;
                    case LaborWorkerType.SalesOrderLine:
                        var solId = (_context as SalesOrderLine).Id;
                        _allManufacture = DbObject<Manufacture>.WhereIn(wl => wl.WorkOrderLineId, DbObject<SalesOrderLink>
                            .Where(lnk => lnk.SalesOrderLineId == solId)
                            .GetVector<int?>("WorkOrderItemID").Distinct());
                        break;
                    // Work order contexts are also resolved through SalesOrderLink, here matched
                    // by WorkOrderId or WorkOrderLineId.
                    case LaborWorkerType.WorkOrder:
                        var woId = (_context as WorkOrder).Id;
                        _allManufacture = DbObject<Manufacture>.WhereIn(wl => wl.WorkOrderLineId,
                            DbObject<SalesOrderLink>.Where(lnk => lnk.WorkOrderId == woId)
                                .GetVector<int?>("WorkOrderItemID").Distinct());
                        break;
                    case LaborWorkerType.WorkOrderLine:
                        var wolId = (_context as WorkOrderLine).Id;
                        _allManufacture = DbObject<Manufacture>.WhereIn(wl => wl.WorkOrderLineId,
                            DbObject<SalesOrderLink>.Where(lnk => lnk.WorkOrderLineId == wolId)
                                .GetVector<int?>("WorkOrderItemID").Distinct());
                        break;
                }
                return _allManufacture;
            }
        }

        /// <summary>
        /// Empty hook that subclasses may override.
        /// </summary>
        protected internal virtual void Init() { }

        /// <summary>
        /// A non-LaborWorker argument becomes null after the 'as' cast, so it compares as 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo(obj as LaborWorker);
        }

        public int CompareTo([CanBeNull]LaborWorker other)
        {
            // Orders workers by the ordinal comparison of their ToString texts, and a null other
            // sorts first. Comparing therefore evaluates PlanQty and LaborQty on both sides.
            return other == null ? 1 : string.Compare(ToString(), other == null ? null : other.ToString(), StringComparison.Ordinal);
        }

        public override string ToString()
        {
            // Empty when PlanQty is null, otherwise for example "P:100 W:30" using N0 formatting.
            return !PlanQty.HasValue ? "" : $"P:{PlanQty:N0} W:{LaborQty:N0}";
        }

        [Description("Ilość wg planu i wykonania")]
        public string ShowManufactureQtyAndLaborQty
        {
            get
            {
                // Same format as ToString, but uses the manufacture plan sum instead of the
                // routing sum.
                return !this.ManufactureQty.HasValue ? "" : $"P:{ManufactureQty:N0} W:{LaborQty:N0}";
            }
        }
    }
}
