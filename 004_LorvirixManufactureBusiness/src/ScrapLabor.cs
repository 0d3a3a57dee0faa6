/*
 * Maps scrap records of kind 2 in the shared ScrapType table, which ScrapLine uses for kind 1; the
 * constructor sets Type so that new rows match the table filter. Each reference id has a
 * navigation property that loads on first read and caches the object, and its setter writes the id
 * back. Clear drops all four caches so they reload. Select returns a query for one labor line that
 * presets that cached parent.
 */
using System;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    [DbTable("ScrapType", "(Type IN (2))", TableFlags.None)]
    public class ScrapLabor : MRPObject<ScrapLabor>
    {
        public ScrapLabor()
        {
            // Without this value, a saved row would fall outside the (Type IN (2)) filter and
            // would not be read back as ScrapLabor.
            Type = 2;
        }
        [DbField(FieldFlags.Int)]
        public int WorkCenterId { get; set; }

        [DbField(FieldFlags.Int | FieldFlags.Nullable)]
        public int? MachineId { get; set; }

        [DbField(FieldFlags.Int | FieldFlags.Nullable)]
        public int? RoutingProcessId { get; set; }

        [DbField(FieldFlags.Int | FieldFlags.Nullable)]
        public int? WorkOrderLaborId { get; set; }

        [DbField(Int32.MaxValue, FieldFlags.Nullable)]
        public string Reason { get; set; }

        [DbField(20, 4, FieldFlags.Nullable)]
        public decimal? ScrapQty { get; set; }

        [DbField(60, FieldFlags.Nullable)]
        public string Shift { get; set; }

        [DbField]
        public int Type { get; set; }

        private WorkCenter _workCenter;

        public WorkCenter WorkCenter
        {
            get { return _workCenter ?? (_workCenter = DbObject<WorkCenter>.GetOrCreate(WorkCenterId)); }
            set
            {
                _workCenter = value;
                // WorkCenterId is not nullable, so clearing the work center stores ZeroId, while
                // the nullable ids below take NullId.
                WorkCenterId = _workCenter != null ? _workCenter.Id : ZeroId;
            }
        }

        private Machine _machine;

        public Machine Machine
        {
            get { return _machine ?? (_machine = DbObject<Machine>.GetOrCreate(MachineId)); }
            set
            {
                _machine = value;
                MachineId = _machine != null ? _machine.Id : NullId;
            }
        }

        private WorkOrderLabor _workOrderLabor;

        public WorkOrderLabor WorkOrderLabor
        {
            get { return _workOrderLabor ?? (_workOrderLabor = DbObject<WorkOrderLabor>.GetOrCreate(WorkOrderLaborId)); }
            set
            {
                _workOrderLabor = value;
                WorkOrderLaborId = _workOrderLabor != null ? _workOrderLabor.Id: NullId;
            }
        }

        private RoutingLine _routingLine;

        public RoutingLine RoutingLine
        {
            // RoutingLine is looked up by RoutingProcessId; there is no separate RoutingLineId
            // column.
            get { return _routingLine ?? (_routingLine = DbObject<RoutingLine>.GetOrCreate(RoutingProcessId)); }
            set
            {
                _routingLine = value;
                RoutingProcessId = _routingLine != null ? _routingLine.Id: NullId;
            }
        }

        public override void Clear()
        {
            base.Clear();
            _machine = null;
            _routingLine = null;
            _workCenter = null;
            _workOrderLabor = null;
        }

        public static IDbObjectCommand<ScrapLabor> Select(WorkOrderLabor workOrderLabor)
        {
            // The query is returned unexecuted; when it runs, each row gets workOrderLabor as its
            // cached labor object, so reading WorkOrderLabor needs no extra fetch.
            return DbObject<ScrapLabor>.Where(sl => sl.WorkOrderLaborId == workOrderLabor.Id)
                .OnLoad(sl => sl._workOrderLabor = workOrderLabor);
        }
    }
}
