/*
 * Labor worker factory keyed by the shortcuts of all processes; each constructor fixes the context
 * and its context type for the workers it builds.
 */
using System.Collections.Generic;
using System.Linq;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    public class ProcessLaborWorkerFactory : LaborWorkerFactory<ProcessLaborWorker>
    {
        /// <summary>
        /// Filled from every Process row on the first read of Keys and never refreshed afterwards.
        /// </summary>
        private Dictionary<object, string> _keys;

        public ProcessLaborWorkerFactory() { }

        public ProcessLaborWorkerFactory(WorkOrderLine workOrderLine)
            : base(workOrderLine, LaborWorkerType.WorkOrderLine)
        { }

        public ProcessLaborWorkerFactory(WorkOrder workOrder)
            : base(workOrder, LaborWorkerType.WorkOrder)
        { }

        public ProcessLaborWorkerFactory(SalesOrder salesOrder)
            : base(salesOrder, LaborWorkerType.SalesOrder)
        { }

        public ProcessLaborWorkerFactory(SalesOrderLine salesOrderLine)
            : base(salesOrderLine, LaborWorkerType.SalesOrderLine)
        { }

        public override Dictionary<object, string> Keys
        {
            get
            {
                if (_keys == null)
                {
                    // Both key and value are the shortcut; ToDictionary throws on a duplicate or
                    // null shortcut.
                    _keys = DbObject<Process>.All().Load().ToDictionary(p => p.Shortcut as object, p => p.Shortcut);
                }
                return _keys;
            }
        }
    }
}
