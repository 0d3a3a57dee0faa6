/*
 * Labor worker factory whose keys are the shortcuts of all machines. Its constructors cover four
 * context types: work order line, work order, sales order and sales order line.
 */
using System.Collections.Generic;
using System.Linq;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    public class MachineLaborWorkerFactory : LaborWorkerFactory<MachineLaborWorker>
    {
        /// <summary>
        /// Loaded on the first read of Keys and kept for the factory's lifetime, so machines added
        /// later are not listed.
        /// </summary>
        private Dictionary<object, string> _keys;

        public MachineLaborWorkerFactory() { }

        public MachineLaborWorkerFactory(WorkOrderLine workOrderLine)
            : base(workOrderLine, LaborWorkerType.WorkOrderLine)
        { }

        public MachineLaborWorkerFactory(WorkOrder workOrder)
            : base(workOrder, LaborWorkerType.WorkOrder)
        { }

        public MachineLaborWorkerFactory(SalesOrder salesOrder)
            : base(salesOrder, LaborWorkerType.SalesOrder)
        { }

        public MachineLaborWorkerFactory(SalesOrderLine salesOrderLine)
            : base(salesOrderLine, LaborWorkerType.SalesOrderLine)
        { }

        public override Dictionary<object, string> Keys
        {
            get
            {
                if (_keys == null)
                {
                    // ToDictionary throws if two machines share a shortcut or if a shortcut is
                    // null.
                    _keys = DbObject<Machine>.All().Load().ToDictionary(p => p.Shortcut as object, p => p.Shortcut);
                }
                return _keys;
            }
        }
    }
}
