/*
 * A purchase requirement of the master kind that sits under a WorkOrderPurchase through ParentId.
 * The parent is loaded once and cached. The issued quantity is summed from document lines that are
 * reached through Link rows, and the quantity still to issue is plan minus issued, floored at
 * zero. Load fetches every child of one work-order purchase and fills in each child's parent cache
 * from the object passed in. Plan and required quantities are copied straight from the BOM input
 * line instead of being netted against stock.
 */
using Hydra.Enova;
using System;
using System.Linq;
using Worm;
using Worm.Authentication;

namespace Lorvirix.Manufacture.Business
{
    /// <summary>
    /// Rows of the shared Purchase table are filtered by the Type condition, and the constructor
    /// sets Type so that new instances carry the master kind.
    /// </summary>
    [DbTable("Purchase", "(Type in (1))")]
    [Permission(Permission.Purchases)]
    public class MasterPurchase : PurchaseBase<MasterPurchase>
    {
        public MasterPurchase()
        {
            Type = PurchaseType.Master;
        }

        private WorkOrderPurchase _parent;
        public WorkOrderPurchase WorkOrderPurchase
        {
            // GetOrCreate is called with ParentId on first read, and the result is cached in
            // _parent until a new value is assigned.
            get { return _parent ?? (_parent = DbObject<WorkOrderPurchase>.GetOrCreate(ParentId)); }
            set
            {
                // Assigning the cached parent again returns here, so ParentId and Unit are not
                // copied a second time.
                if (value == _parent)
                {
                    return;
                }

                _parent = value;
                // Assigning null only clears the cache and leaves ParentId and Unit unchanged, so
                // the next read loads the parent again by the old ParentId.
                if (_parent != null)
                {
                    ParentId = _parent.Id;
                    Unit = _parent.Unit;
                }
            }
        }

        public double ToIssueQty
        {
            get
            {
                // PlanQty is decimal, so it is cast to double to subtract the summed issues; for
                // example, plan 10 and issued 12.5 give -2.5, which is returned as 0.
                double toIssue = (double)PlanQty - IssueQty;
                return toIssue > 0 ? toIssue : 0;
            }
        }

        public double IssueQty
        {
            get { return Issues.Sum(iss => iss.Quantity); }
        }
        private DbSet<HmDocumentLine> _issues;
        public DbSet<HmDocumentLine> Issues
        {
            get
            {
                // The set is cached after the first read, so links added later are not seen
                // through this instance.
                if (_issues != null)
                {
                    return _issues;
                }

                // This first query finds the Link rows whose parent is this purchase and whose
                // child is a document line; the next statement loads those lines by their child
                // ids.
                var links = DbObject<Link>.Where(l => l.BusinessObjectParent == BusinessObject.Purchase && l.BusinessObjectChild == BusinessObject.HMDocumentLine
                    && l.ParentId == Id).Load();

                return _issues = DbObject<HmDocumentLine>.WhereIn(purch => purch.Id, links.Select(l => l.ChildId)).Load();
            }
        }

        public override void SetParent(DbObject parent)
        {
            var workOrderPurchase = parent as WorkOrderPurchase;
            // A parent of any other type is ignored and leaves the current parent in place.
            if (workOrderPurchase != null)
            {
                WorkOrderPurchase = workOrderPurchase;
            }
        }

        protected override void SetPlanQty<T>(Manufacture manufacture, decimal lineQty, BOMLine inputLine)
        {
            // For example, an input line quantity of 5 sets both values to 5, whatever is in
            // stock.
            RequiredQty = inputLine.Quantity;
            PlanQty = inputLine.Quantity;
        }

        public static DbSet<MasterPurchase> Load(WorkOrderPurchase workOrderPurchase)
        {
            // OnLoad puts the given work-order purchase into each loaded row's cache, so reading
            // WorkOrderPurchase later does not query it again.
            return DbObject<MasterPurchase>.Where(masterPurchase => masterPurchase.ParentId == workOrderPurchase.Id)
                .OnLoad(mp => mp._parent = workOrderPurchase).Load();
        }
    }
}
