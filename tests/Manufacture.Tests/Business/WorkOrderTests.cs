/*
 * Tests work orders of the manufacturing business layer on the shared "Business" database. The
 * first test covers the default work-order type setting. The second builds an order from one plan
 * line, then releases, finishes and fully issues it until it closes. The third builds an aggregate
 * order over two plan lines and issues its component from a chosen lot while existing reservations
 * are consumed. Each test makes its own items, BOMs, plan lines and work-order types through the
 * BusinessDatabase helpers, so the tests do not depend on each other's rows.
 */
using System.Linq;
using Lorvirix.Manufacture.Business;
using Worm;
using Xunit;
using Xunit.Abstractions;
using static Manufacture.Tests.Business.BusinessDatabase;

namespace Manufacture.Tests.Business
{
    /// <summary>Work orders created from plan lines (singly and aggregated), released, finished and closed.</summary>
    [Collection("Business")]
    public class WorkOrderTests
    {
        private readonly ITestOutputHelper _out;
        /// <summary>
        /// Asking for the collection's BusinessDatabase makes xUnit build it before this class
        /// runs; the output helper receives the BOM lines and issue result the second test writes.
        /// </summary>
        public WorkOrderTests(BusinessDatabase db, ITestOutputHelper output) { _out = output; }

        [Fact]
        public void DefaultWorkOrderTypeSavedInTheSettingFormIsReadFromThenOn_AndItsNameIsRefused()
        {
            var type = NewWorkOrderType();
            new LevelGroup(true, new object[0]); // the program reads its settings, and keeps them
            // The global setting has no owner; a per-user row for the same key would have an
            // OwnerId and is not the one changed here.
            var setting = global::Worm.Settings.Setting.Get(s => s.Key == "WorkOrder.DefaultWorkOrderType" && s.OwnerId == null);
            var stored = setting.ValueText;
            try
            {
                // The type's name is refused because the setting must hold the type's Id as text.
                setting.ValueText = type.WorkOrderName;
                Assert.True(setting.Save().Fail);
                setting.ValueText = type.Id.ToString();
                Assert.True(setting.Save().Succeed);
                // A fresh LevelGroup reads the setting again, so this shows the saved Id is what
                // later instances resolve to.
                Assert.Equal(type.Id, new LevelGroup(true, new object[0]).WorkOrderType.Id);
            }
            finally
            {
                // Restored in finally so the other tests of the "Business" collection see the
                // default type they started with, even when an assertion above throws.
                setting.ValueText = stored;
                Assert.True(setting.Save().Succeed);
            }
        }

        [Fact]
        public void WorkOrderFromAPlanLineGetsItsLineAndBomAndGoesThroughItsStates()
        {
            Item product = NewItem(ItemType.Manufacture), a = NewItem(), b = NewItem();
            // The BOM makes 2 of the product from 4 of a and 1 of b; a plan of 6 is 3 batches, so
            // a becomes 4 × 3 = 12 and b becomes 1 × 3 = 3, as checked below.
            NewBom(product, 2, (a, 4), (b, 1));
            var plan = NewPlanLine(product, 6);
            var type = NewWorkOrderType();

            var created = WorkOrder.CreateWorkOrder(plan, type, WorkOrderState.Accept, null);

            Assert.True(created.Succeed, created.ToString());
            var wo = WorkOrder.Get((int)created.Data);
            _out.WriteLine(string.Join("\n", wo.BomLines.Select(l => $"{l.Shortcut} {l.Quantity} in={l.Input} out={l.Output}")));
            // The shortcut is the type's name followed by a running number, and this is the type's
            // first order.
            Assert.Equal(type.WorkOrderName + "/1", wo.Shortcut);
            Assert.Equal(6, wo.Lines.Single().PlanQty);
            Assert.Equal(wo.Id, Lorvirix.Manufacture.Business.Manufacture.Get(plan.Id).WorkOrderId);
            // The output line comes first by LineNr with the planned 6, and the components follow
            // as inputs with their scaled quantities.
            Assert.Equal(new[] { (product.Id, 6m, true), (a.Id, 12m, false), (b.Id, 3m, false) },
                wo.BomLines.OrderBy(l => l.LineNr).Select(l => (l.ItemId, l.Quantity, l.Output)));

            Assert.True(wo.ReleaseWorkOrder().Succeed);
            Assert.Equal(WorkOrderState.Released, WorkOrder.Get(wo.Id).WorkOrderState);
            Assert.True(wo.FinishWorkOrder().Succeed);
            Assert.Equal(WorkOrderState.Finished, WorkOrder.Get(wo.Id).WorkOrderState);

            // Issue (settlement): materials in stock, quantities as "Oblicz ilości" sets them for the whole output.
            var store = Store(wo);
            // Each component gets a lot of 100 in the type's output store so the issue below has
            // stock to take from.
            foreach (var item in new[] { a, b })
                Assert.True(new global::Hydra.Enova.LotGroup { Shortcut = Code("L"), ArticleId = item.ArticleId.Value, StoreId = store.Id, Quantity = 100, Date = System.DateTime.Today }.Save().Succeed);
            var lines = wo.BomLines.ToArray();
            foreach (var line in lines)
                line.ToIssueQty = line.Quantity;
            // Every line, the product's output line included, is issued in full.
            var issued = WorkOrder.CreateIssue(lines, true, true);
            _out.WriteLine(issued.ToString());
            Assert.True(issued.Succeed, issued.ToString());
            wo = WorkOrder.Get(wo.Id);
            Assert.All(wo.BomLines, l => Assert.Equal(l.Quantity, l.IssueQty));
            // There is one issue per BOM line (the output and the two components), and issuing
            // everything also closes the order.
            Assert.Equal(3, wo.Issues.Count());
            Assert.Equal(WorkOrderState.Closed, wo.WorkOrderState);

            // A closed order is not released again.
            Assert.Contains("Nie można uruchomić zamkniętego", wo.ReleaseWorkOrder().ToString());
            // The refusal leaves the state untouched.
            Assert.Equal(WorkOrderState.Closed, WorkOrder.Get(wo.Id).WorkOrderState);
        }

        [Fact]
        public void AggregateWorkOrderHoldsALinePerPlanLineAndIssuesTheAllocatedLot()
        {
            Item p1 = NewItem(ItemType.Manufacture), p2 = NewItem(ItemType.Manufacture), a = NewItem();
            NewBom(p1, 1, (a, 2));
            NewBom(p2, 1, (a, 1));
            var plans = new[] { NewPlanLine(p1, 3), NewPlanLine(p2, 4) };
            var type = NewWorkOrderType();

            // A single order is made for both plan lines, and each plan line then points to it.
            var created = WorkOrder.CreateWorkOrder(plans, type, WorkOrderState.Accept, null);

            Assert.True(created.Succeed, created.ToString());
            // The order's Id is read back through the first plan line, because the aggregate
            // call's result is not used for it here.
            var wo = WorkOrder.Get(plans[0].Id == 0 ? 0 : Lorvirix.Manufacture.Business.Manufacture.Get(plans[0].Id).WorkOrderId);
            Assert.Equal(new[] { (p1.Id, 3m), (p2.Id, 4m) }, wo.Lines.OrderBy(l => l.Id).Select(l => (l.ItemId, l.PlanQty)));
            Assert.Equal(wo.Id, Lorvirix.Manufacture.Business.Manufacture.Get(plans[1].Id).WorkOrderId);

            // Nothing issued yet: the order is not closed.
            Assert.Contains("nierozliczone pozycje", wo.CloseWorkOrder().ToString());
            // Closing is refused while no line is issued, and the order stays accepted.
            Assert.Equal(WorkOrderState.Accept, WorkOrder.Get(wo.Id).WorkOrderState);

            // AllocateLotIssueWindow: the lot given for the component of the first line.
            var lot = new global::Hydra.Enova.LotGroup { Shortcut = Code("L"), ArticleId = a.ArticleId.Value, StoreId = Store(wo).Id, Quantity = 50, Date = System.DateTime.Today };
            Assert.True(lot.Save().Succeed);
            // The component line of p1 needs 3 × 2 = 6, and the line of p2 needs 4 × 1 = 4, so the
            // quantity tells the two lines apart.
            var line = wo.BomLines.Single(l => l.ItemId == a.Id && l.Quantity == 6);
            line.ToIssueQty = 6;
            // The window lists the store's lots (Hydra.Forte.Lot) and builds the allocation from the chosen row.
            var listed = DbObject<global::Hydra.Forte.Lot>.Where(l => l.ArticleId == a.ArticleId && l.StoreId == lot.StoreId && l.Available > 0).Where(l => l.Accepted == 1).Load().Single();
            line.LotIssues.Add(new LotIssue { Article = listed.Article, Quantity = 6, LotGroup = listed, StoreId = listed.StoreId });
            // 4 reserved in stock and 5 as a resource: the issue of 6 takes the stock's 4, then 2 of the resource's.
            Assert.True(BOMLineRes.CreateReservation(line, 4, LineResType.Warehouse).Succeed);
            Assert.True(BOMLineRes.CreateReservation(line, 5, LineResType.OnlyResource).Succeed);
            // The trace is 6 to issue against 4 + 5 reserved: the warehouse reservation of 4 is
            // used up, 2 more come from the resource one, and 5 − 2 = 3 remains, as the next
            // asserts check.
            var issued = WorkOrder.CreateIssue(new[] { line }, true, false);

            Assert.True(issued.Succeed, issued.ToString());
            Assert.Equal(6, BOMLine.Get(line.Id).IssueQty);
            // The used-up warehouse reservation no longer exists, leaving only the resource row
            // with 3.
            Assert.Equal(new[] { 3m }, DbObject<BOMLineRes>.Where(r => r.BOMLineId == line.Id).Load().Select(r => r.Quantity));
            var lotIssue = DbObject<LotIssue>.Where(li => li.LotGroupShortcut == lot.Shortcut).Load().Single();
            Assert.Equal((6m, lot.StoreId), (lotIssue.Quantity, lotIssue.StoreId));
            // The lot's issue is also written as a document lot row of 6 under the lot's shortcut.
            Assert.Equal(6, DbObject<HMDocumentLot>.Where(l => l.Lot == lot.Shortcut).Load().Single().Quantity);
            Assert.NotEqual(0, lotIssue.WorkOrderIssueId);

            // A lot total other than the quantity to issue is refused.
            var other = wo.BomLines.Single(l => l.ItemId == a.Id && l.Quantity == 4);
            other.ToIssueQty = 4;
            // The lot total of 3 differs from the 4 to issue, so the issue is refused with a
            // difference message.
            other.LotIssues.Add(new LotIssue { LotGroup = lot, Quantity = 3, StoreId = lot.StoreId });
            Assert.Contains("Rożnica między ilością do rozliczenia", WorkOrder.CreateIssue(new[] { other }, true, false).ToString());

            // Unlike CloseWorkOrder, TryCloseWorkOrder closes the order even though it still
            // reports the unissued lines.
            var closed = wo.TryCloseWorkOrder();
            Assert.Contains("nierozliczone pozycje", closed.ToString());
            Assert.Equal(WorkOrderState.Closed, WorkOrder.Get(wo.Id).WorkOrderState);
        }

        /// <summary>
        /// Both tests take their lots' store from the work-order type's output store.
        /// </summary>
        private static global::Hydra.Enova.Store Store(WorkOrder wo) => wo.WorkOrderType.OutputStore;
    }
}
