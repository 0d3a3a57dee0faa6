/*
 * Lists the packages that belong to one sales order at one work center, chosen by shortcut. Items
 * gathers the work order line ids of the order's lines, resolves the work center from the shortcut
 * and queries the packages that match both. The query runs again on every read; nothing is cached.
 */
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    public class PackageWorker : IWorker<SalesOrder>
    {
        public PackageWorker()
        {
        }

        public PackageWorker(SalesOrder salesOrder)
        {
            // This constructor clears the package cache of every order line and leaves
            // the shortcut unset.
            salesOrder.Lines.ForEach(l => l.WorkOrderLine.ClearPackageCache());
            SalesOrder = salesOrder;
        }

        internal PackageWorker(string shortcut, SalesOrder salesOrder)
        {
            SalesOrder = salesOrder;
            _shortcut = shortcut;
        }

        private readonly string _shortcut;

        private SalesOrder SalesOrder { get; }

        private WorkCenter WorkCenter => DbObject<WorkCenter>.GetOrCreate(wc => wc.Shortcut == _shortcut);

        [Description("Paczki")]
        public DbSet<Package> Items
        {
            get
            {
                var woIds = SalesOrder.Lines.Select(l => l.WorkOrderLine.Id);
                // Read into a local so the query receives a plain value rather than repeating the
                // work-center lookup.
                var workCenterId = WorkCenter.Id;
                return DbObject<Package>
                    .WhereIn(p => p.WorkOrderLineId, woIds)
                    .Where(p => p.WorkCenterId == workCenterId)
                    .Load();
            }
        }
    }
}
