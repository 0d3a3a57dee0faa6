/*
 * Labor worker factory keyed by the shortcuts of all work centers. It can be built for a work
 * order line, work order, sales order or sales order line context.
 */
using System.Collections.Generic;
using System.Linq;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    public class WorkCenterLaborWorkerFactory : LaborWorkerFactory<WorkCenterLaborWorker>
    {
        /// <summary>
        /// Built on the first read of Keys and then reused; work centers added later are not picked
        /// up.
        /// </summary>
        private Dictionary<object, string> _keys;

        public WorkCenterLaborWorkerFactory() { }

        public WorkCenterLaborWorkerFactory(WorkOrderLine workOrderLine)
            : base(workOrderLine, LaborWorkerType.WorkOrderLine)
        { }

        public WorkCenterLaborWorkerFactory(WorkOrder workOrder)
            : base(workOrder, LaborWorkerType.WorkOrder)
        { }

        public WorkCenterLaborWorkerFactory(SalesOrder salesOrder)
            : base(salesOrder, LaborWorkerType.SalesOrder)
        { }

        public WorkCenterLaborWorkerFactory(SalesOrderLine salesOrderLine)
            : base(salesOrderLine, LaborWorkerType.SalesOrderLine)
        { }

        public override Dictionary<object, string> Keys
        {
            get
            {
                if (_keys == null)
                {
                    // Each entry maps the shortcut to itself; a duplicate or null shortcut makes
                    // ToDictionary throw.
                    _keys = DbObject<WorkCenter>.All().Load().ToDictionary(p => p.Shortcut as object, p => p.Shortcut);
                }
                return _keys;
            }
        }
    }
}
