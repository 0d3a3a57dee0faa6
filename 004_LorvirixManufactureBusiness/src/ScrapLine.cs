/*
 * Maps scrap records of kind 1 in the ScrapType table shared with ScrapLabor. It keeps a work
 * center reference whose object is loaded by id on first read and cached until Clear resets it.
 */
using System;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    [DbTable("ScrapType", "(Type = 1)", TableFlags.None)]
    public class ScrapLine : MRPObject<ScrapLine>
    {
        public ScrapLine()
        {
            // Required so that the row matches the (Type = 1) table filter when it is read back.
            Type = 1;
        }

        [DbField(FieldFlags.Int | FieldFlags.Nullable)]
        public int? MachineId { get; set; }

        [DbField(FieldFlags.Int | FieldFlags.Nullable)]
        public int? RoutingProcessId { get; set; }

        [DbField(FieldFlags.Int | FieldFlags.Nullable)]
        public int? WorkOrderLaborId { get; set; }

        [DbField(FieldFlags.Int)]
        public int WorkCenterId { get; set; }
        
        [DbField(Int32.MaxValue, FieldFlags.Nullable)]
        public string Reason { get; set; }

        [DbField(20, 4, FieldFlags.Nullable)]
        public decimal? ScrapQty;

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
                // Clearing the work center stores ZeroId because WorkCenterId is a non-nullable
                // int.
                WorkCenterId = _workCenter != null ? _workCenter.Id : ZeroId;
            }
        }

        public override void Clear()
        {
            base.Clear();
            _workCenter = null;
        }
    }
}
