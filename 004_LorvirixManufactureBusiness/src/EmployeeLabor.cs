/*
 * Maps EmployeeAllocation rows with Type = 4, a value the constructor sets on each new instance.
 * Assigning WorkOrderLabor copies its routing line, process, unit, work center and machine onto
 * this row and drops the cached RoutingLine. Assigning RoutingLine copies only its work center.
 * The static Load and Select helpers fetch rows for many work-order labors or for one, and Select
 * pre-fills the cached WorkOrderLabor on each row it loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Worm;
using Worm.Authentication;

namespace Lorvirix.Manufacture.Business
{
    /// <summary>
    /// The (Type = 4) filter must stay equal to the Type set in the constructor, or rows saved by
    /// this class would not be read back through it.
    /// </summary>
    [DbTable("EmployeeAllocation", "(Type = 4)")]
    [Permission((int)Permission.EmployeeLabors)]
    public class EmployeeLabor : LaborBase<EmployeeLabor>, IManufactureLabor
    {
        private RoutingLine _routingLine;
        private WorkOrderLabor _workOrderLabor;

        public RoutingLine RoutingLine
        {
            // Fetched by RoutingLineId on first read and cached until Clear, or either setter,
            // replaces or drops it.
            get { return _routingLine ?? (_routingLine = DbObject<RoutingLine>.GetOrCreate(RoutingLineId)); }
            set
            {
                _routingLine = value;
                // Null sets the id to DbObject.NullId and resets WorkCenter to a new empty
                // WorkCenter instead of keeping the previous one.
                RoutingLineId = _routingLine?.Id ?? DbObject.NullId;
                WorkCenter = _routingLine != null ? _routingLine.WorkCenter : new WorkCenter();
                OnPropertyChanged(nameof(RoutingLine));
            }
        }
        public WorkOrderLabor WorkOrderLabor
        {
            get { return _workOrderLabor ?? (_workOrderLabor = DbObject<WorkOrderLabor>.GetOrCreate(WorkOrderLaborId)); }
            set
            {
                _workOrderLabor = value;
                WorkOrderLaborId = _workOrderLabor?.Id ?? DbObject.ZeroId;

                // RoutingLineId is about to be overwritten from the labor; without dropping the
                // cache, the getter would keep returning the old routing line.
                _routingLine = null;

                if (_workOrderLabor != null)
                {
                    // With a null labor, only WorkOrderLaborId changes and the copied fields keep
                    // their previous values. Null routing or process ids on the labor fall back to
                    // NullId.
                    RoutingLineId = _workOrderLabor.RoutingLineId ?? DbObject.NullId;
                    ProcessId = _workOrderLabor.ProcessId ?? DbObject.NullId;
                    UnitId = _workOrderLabor.UnitId;
                    WorkCenter = _workOrderLabor.WorkCenter;
                    Machine = _workOrderLabor.Machine;
                }
            }
        }
        /// <summary>
        /// These read through WorkOrderLabor, so the first access triggers its lazy load.
        /// </summary>
        public WorkOrder WorkOrder => WorkOrderLabor.WorkOrder;
        public string WorkOrderShortcut => WorkOrder.Shortcut;
        public WorkOrderLine WorkOrderLine => WorkOrderLabor.WorkOrderLine;

        public EmployeeLabor()
        {
            Type = 4;
            // StartDate defaults to Factory.DbNow when the object is constructed.
            StartDate = Factory.DbNow;
        }

        public override void Clear()
        {
            base.Clear();
            _workOrderLabor = null;
            _routingLine = null;
        }

        public static DbSet<EmployeeLabor> Load(IEnumerable<WorkOrderLabor> labors)
        {
            // One WhereIn query over all the labor ids instead of one query per labor.
            return DbObject<EmployeeLabor>.WhereIn(el => el.WorkOrderLaborId, labors.Select(labor => labor.Id)).Load();
        }

        public static IDbObjectCommand<EmployeeLabor> Select(WorkOrderLabor workOrderLabor)
        {
            // Returns the command without running it. OnLoad sets the private cache on each loaded
            // row to the passed labor, so reading WorkOrderLabor later reuses it instead of
            // fetching it again by id.
            return DbObject<EmployeeLabor>.Where(el => el.WorkOrderLaborId == workOrderLabor.Id)
                .OnLoad(sl => sl._workOrderLabor = workOrderLabor);
        }
    }
}
