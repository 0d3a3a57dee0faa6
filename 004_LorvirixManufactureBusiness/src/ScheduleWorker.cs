/*
 * Exposes the schedules of one process within a work order or a work order line. The constructor
 * records the context, its type and the process shortcut, and Init turns the shortcut into a
 * process id. Schedules then loads those schedules of the context whose routing line belongs to
 * that process, and Schedule and ToString use the first of them.
 */
using System.ComponentModel;
using System.Linq;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    public sealed class ScheduleWorker : IWorker<ILabor>
    {
        /// <summary>
        /// Stays 0 until Init runs, so Init must be called before Schedules is read.
        /// </summary>
        private int _processId;

        private readonly string _processShortcut;
        private readonly LaborWorkerType _workerContextType;
        private readonly ILabor _context;

        public ScheduleWorker() { }

        public ScheduleWorker(WorkOrder workOrder, string processShortcut)
        {
            _context = workOrder;
            _processShortcut = processShortcut;
            _workerContextType = LaborWorkerType.WorkOrder;
        }

        public ScheduleWorker(WorkOrderLine workOrderLine, string processShortcut)
        {
            _context = workOrderLine;
            _processShortcut = processShortcut;
            _workerContextType = LaborWorkerType.WorkOrderLine;
        }

        [Description("Harmonogramy")]
        public DbSet<Lorvirix.Manufacture.Business.Schedules.Schedule> Schedules
        {
            get
            {
                // Only work order and work order line contexts are queried; any other type yields
                // an empty set.
                switch (_workerContextType)
                {
                    case LaborWorkerType.WorkOrder:
                        return Lorvirix.Manufacture.Business.Schedules.Schedule.Select((WorkOrder)_context).Where(s => s.RoutingLine.ProcessId == _processId).Load();

                    case LaborWorkerType.WorkOrderLine:
                        return Lorvirix.Manufacture.Business.Schedules.Schedule.Select((WorkOrderLine)_context).Where(s => s.RoutingLine.ProcessId == _processId).Load();
                }
                return DbSet<Lorvirix.Manufacture.Business.Schedules.Schedule>.Create();
            }
        }

        [Description("Harmonogram")]
        public Lorvirix.Manufacture.Business.Schedules.Schedule Schedule
        {
            get
            {
                // Each read loads Schedules again; with no match a fresh Schedule instance is
                // returned, so this never yields null.
                return Schedules.FirstOrDefault() ?? new Lorvirix.Manufacture.Business.Schedules.Schedule();
            }
        }

        internal void Init()
        {
            _processId = DbObject<Process>.GetOrCreate(pr => pr.Shortcut == _processShortcut).Id;
        }

        public override string ToString()
        {
            // Reads Schedule twice, so the query runs twice. The output is the start date as
            // yyyy-MM-dd, a space, then the planned quantity.
            return string.Format("{0:yyyy-MM-dd} {1}", Schedule.StartDate, Schedule.PlanQty);
        }
    }
}
