/*
 * Builds schedule workers keyed by process shortcut, taking its keys from all processes.
 * CreateWorker chooses the ScheduleWorker constructor by the runtime type of the context, runs
 * Init and caches the worker per shortcut.
 */
using System.Collections.Generic;
using System.Linq;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    public class ScheduleWorkerFactory : WorkerFactory<ScheduleWorker, ILabor>
    {
        private Dictionary<object, string> _keys;
        /// <summary>
        /// The cache is keyed only by shortcut. A second request for the same shortcut returns the
        /// first worker, even when it comes with another context.
        /// </summary>
        private readonly Dictionary<string, ScheduleWorker> _workers = new Dictionary<string, ScheduleWorker>();

        public ScheduleWorkerFactory() { }

        public ScheduleWorkerFactory(ILabor context)
            : base(context)
        { }

        public override Dictionary<object, string> Keys
        {
            get
            {
                if (_keys == null)
                {
                    _keys = DbObject<Process>.All().Load().ToDictionary(p => p.Shortcut as object, p => p.Shortcut);
                }
                return _keys;
            }
        }

        protected override ScheduleWorker CreateWorker(object key, ILabor context)
        {
            var shortcut = (string)key;
            ScheduleWorker worker;
            if (_workers.TryGetValue(shortcut, out worker))
            {
                return worker;
            }

            // A context that is neither a WorkOrder nor a WorkOrderLine gets a worker built with
            // the parameterless constructor, which has no context or shortcut.
            var workOrder = context as WorkOrder;
            if (workOrder == null)
            {
                var workOrderLine = context as WorkOrderLine;
                if (workOrderLine != null)
                {
                    worker = new ScheduleWorker(workOrderLine, shortcut);
                }
                else
                {
                    worker = new ScheduleWorker();
                }
            }
            else
            {
                worker = new ScheduleWorker(workOrder, shortcut);
            }

            // Init resolves the process id before the worker is cached and handed out.
            worker.Init();
            _workers.Add(shortcut, worker);
            return worker;
        }
    }
}
