/*
 * A purchase-demand document that gathers work order lines and turns their manufacturing needs
 * into MasterPurchase records grouped by item. Lines are not held by a foreign key; they are tied
 * to the document through Link rows whose parent is WorkOrderPurchase and whose child is
 * WorkOrderLine. Adding a line to or removing one from the Lines collection creates or deletes the
 * matching link through LinesOnCollectionChanged. Deleting the document removes its links
 * afterwards.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using Hydra.Core;
using Worm;
using Worm.Features;

namespace Lorvirix.Manufacture.Business
{
    [DbTable]
    [Serializable]
    public class WorkOrderPurchase : MRPUnitDocument<WorkOrderPurchase>, IDocument
    {
        public WorkOrderPurchase()
        {
            // Each construction queries for the next number. Series is set before Shortcut because
            // the shortcut embeds it: with four documents created this year, Shortcut becomes 5,
            // the database year and ZNP joined by slashes.
            SeriesNr = GetNextNumberInCurrentYear();
            Series = "ZNP";
            Shortcut = $"{SeriesNr}/{Factory.DbNow.Year}/{Series}";
        }

        private static int GetNextNumberInCurrentYear()
        {
            // Takes MAX(SeriesNr) over records created in the database's current year, uses 0 when
            // there are none, and adds 1, so numbering restarts at 1 each year.
            return Where("YEAR(CreatedDate) = YEAR(GETDATE())").GetScalar<int>($"{Provider.IsNullFunction}(MAX(SeriesNr), 0) + 1");
        }

        [DbField]
        public PurchaseState PurchaseState { get; set; }

        private DbSet<MasterPurchase> _purchases;

        public DbSet<MasterPurchase> Purchases => _purchases ?? (_purchases = MasterPurchase.Load(this));

        private DbSet<WorkOrderLine> _lines;

        public DbSet<WorkOrderLine> Lines
        {
            get
            {
                if (_lines != null)
                    return _lines;
                // Finds the link rows whose parent is this document, then loads the lines whose
                // ids are those links' child ids.
                var links = Link.Where(l => l.BusinessObjectParent == BusinessObject.WorkOrderPurchase && l.BusinessObjectChild == BusinessObject.WorkOrderLine && l.ParentId == Id).Load();
                _lines = DbObject<WorkOrderLine>.WhereIn((Expression<Func<WorkOrderLine, int>>)(wol => wol.Id), (links.Select(l => l.ChildId))).Load();
                // The handler is attached only after loading, so filling the set from the database
                // creates no links.
                _lines.CollectionChanged += LinesOnCollectionChanged;
                return _lines;
            }
        }

        public int Serial { get => SeriesNr; set => SeriesNr = value; }

        /// <summary>
        /// The setter ignores its value; the date comes from CreatedDate, or from DateTime's
        /// default when that is null.
        /// </summary>
        public DateTime Date { get => CreatedDate.GetValueOrDefault(); set { } }

        private WorkOrderType _workOrderType = null;
        public WorkOrderType WorkOrderType => _workOrderType ?? (_workOrderType = Lines.Any() ? Lines.FirstOrDefault().WorkOrder.WorkOrderType : null);

        public IDocumentDef DocumentDef { get; set; }

        public IStore Store { get; set; }

        public IContractor Contractor { get; set; }

        public DateTime Term { get; set; }

        public Tuple<Result, bool> CreatePurchases(Action<string> setInfo = null)
        {
            var result = new Result();

            setInfo?.Invoke("Usuwanie poprzedniego zapotrzebowania");
            // Earlier demand is deleted first, so a rerun replaces the stored purchases instead of
            // adding to them.
            Purchases.Delete();
            foreach (var purchases in Lines.Select(l => l.Manufacture).SelectMany(m =>
            {
                setInfo?.Invoke($"Obliczenie zapotrzebowania dla {m.WorkOrderShortcut}");
                return PurchaseBase<Purchase>.LoadManufacturePurchase<MasterPurchase>(m);
            }).GroupBy(p => p.Item))
            {
                setInfo?.Invoke($"Grupowanie zapotrzebowania dla {purchases.Key.Shortcut}");
                // Clones the first purchase in each item group and gives it the group total; for
                // example, plans of 3 and 5 for one item give a single purchase with PlanQty 8,
                // attached to this document.
                var purchase = purchases.First().Clone();
                purchase.PlanQty = purchases.Sum(p => p.PlanQty);
                purchase.SetParent(this);
                result.Append(purchase.Save());
            }
            // The flag is always true; any failures are carried in the appended results.
            return new Tuple<Result, bool>(result, true);
        }
        void LinesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var lines = (DbSet<WorkOrderLine>)sender;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var wol in e.NewItems.Cast<WorkOrderLine>())
                    {
                        var wolId = wol.Id;
                        var parentLink = Link.Get((l => l.BusinessObjectParent == BusinessObject.WorkOrderPurchase && l.BusinessObjectChild == BusinessObject.WorkOrderLine && l.ChildId == wolId));
                        var result = new Result { Data = true };
                        // Rejects a line already linked to another document unless the setting
                        // allows it. If that other document no longer exists, its stale link is
                        // deleted and the add goes ahead.
                        if (parentLink != null && parentLink.ParentId != Id && !ManufactureModule.Settings.AllowAddWorkOrderToManyPurchases)
                        {
                            var parent = Get(parentLink.ParentId);
                            if (parent == null)
                            {
                                parentLink.Delete();
                            }
                            else
                            {
                                // Detaching the handler keeps the undo from being treated as a
                                // Remove; RemoveAt(Count - 1) relies on the new line being the
                                // last element.
                                lines.CollectionChanged -= LinesOnCollectionChanged;
                                lines.RemoveAt(lines.Count - 1);
                                lines.CollectionChanged += LinesOnCollectionChanged;
                                throw new WormException(result.AddWarning($"Pozycja zlecenia {wol.Item.Shortcut}-{wol.WorkOrderShortcut}, została już dodana do dokumentu {parent.Shortcut}"));
                            }
                        }
                        // An existing link from this document to the line marks it as a duplicate
                        // here, so the line is taken back out and a warning exception is thrown.
                        var link = Link.Get(BusinessObject.WorkOrderPurchase, BusinessObject.WorkOrderLine, Id, wolId);
                        if (link == null)
                            Link.CreateLink(BusinessObject.WorkOrderPurchase, BusinessObject.WorkOrderLine, Id, wolId);
                        else
                        {
                            lines.CollectionChanged -= LinesOnCollectionChanged;
                            lines.RemoveAt(lines.Count - 1);
                            lines.CollectionChanged += LinesOnCollectionChanged;
                            throw new WormException(result.AddWarning($"Pozycja zlecenia {wol.Item.Shortcut}-{wol.WorkOrderShortcut}, została już dodana do dokumentu {Shortcut}"));
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var link in e.OldItems.Cast<WorkOrderLine>().Select(wol => Link.Get(BusinessObject.WorkOrderPurchase, BusinessObject.WorkOrderLine, Id, wol.Id)).Where(link => link != null))
                    {
                        link.Delete();
                    }
                    break;
            }
        }

        protected override void OnAfterDelete(Result result)
        {
            base.OnAfterDelete(result);
            // Runs after the base delete and removes every link whose parent is this document; the
            // linked lines themselves are kept.
            Link.Where(l => l.BusinessObjectParent == BusinessObject.WorkOrderPurchase && l.BusinessObjectChild == BusinessObject.WorkOrderLine && l.ParentId == Id).Delete();
        }
    }
}
