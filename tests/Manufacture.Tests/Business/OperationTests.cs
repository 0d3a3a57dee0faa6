/*
 * Runs the business methods behind the ManufactureControl handlers against the shared database of
 * the "Business" collection. The scenarios cover settling issue lines, deriving issue quantities
 * from a BOM's batch and scrap, deleting BOM tree lines under a transaction scope, moving
 * components to work in progress, MRP purchases, updating items from their article, and
 * renumbering BOM lines. Most tests build fresh items, BOMs and plan lines through the
 * BusinessDatabase helpers, and several start from NewReleasedOrder so that a released order with
 * one component exists. Handler steps that are not public are reached by reflection through
 * Invoke, and Stock saves a lot so that issuing and moving have quantity to draw on.
 */
using System.Linq;
using System.Transactions;
using Lorvirix.Manufacture.Business;
using Worm;
using Xunit;
using static Manufacture.Tests.Business.BusinessDatabase;

namespace Manufacture.Tests.Business
{
    /// <summary>
    /// ManufactureControl (005) handlers followed through what they call: settling from the issue-lines list, computing
    /// the quantities to issue, deleting BOM tree lines in the handler's transaction, work in progress, MRP purchases,
    /// updating items, renumbering lines.
    /// </summary>
    [Collection("Business")]
    public class OperationTests
    {
        /// <summary>
        /// xUnit hands in the collection's BusinessDatabase fixture, which ties this class to the
        /// shared database; nothing more is needed here, so the body is empty.
        /// </summary>
        public OperationTests(BusinessDatabase db) { }

        /// <summary>
        /// Builds a released order for qty of product whose BOM needs 2 of a fresh component per
        /// unit; for example, qty 3 needs 6 of a. The component comes back through the out
        /// parameter so callers can stock it and find its line.
        /// </summary>
        private static WorkOrder NewReleasedOrder(Item product, decimal qty, out Item a, decimal batch = 1)
        {
            a = NewItem();
            // The batch and the component quantity scale together, so every batch size gives 2 of
            // a per product; batch 4 makes the line read 8 per 4.
            NewBom(product, batch, (a, 2 * batch));
            var created = WorkOrder.CreateWorkOrder(NewPlanLine(product, qty), NewWorkOrderType(), WorkOrderState.Accept, null);
            Assert.True(created.Succeed, created.ToString());
            // created.Data carries the new order's id as an object, hence the cast before
            // WorkOrder.Get.
            var wo = WorkOrder.Get((int)created.Data);
            Assert.True(wo.ReleaseWorkOrder().Succeed);
            return wo;
        }

        /// <summary>A step of a ManufactureControl handler whose own body reaches WPF (dialogs, wait window), which does not run here.</summary>
        private static void Invoke(string step, object control, params object[] args) =>
            typeof(Lorvirix.Manufacture.Forms.ManufactureControl).GetMethod(step, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static).Invoke(control, args);

        /// <summary>
        /// ArticleId.Value throws for an item without an article, so only items made with an
        /// article can be stocked. The save is asserted so a shortage shows up here rather than
        /// later at issuing.
        /// </summary>
        private static void Stock(Item item, int storeId, double qty) =>
            Assert.True(new global::Hydra.Enova.LotGroup { Shortcut = Code("L"), ArticleId = item.ArticleId.Value, StoreId = storeId, Quantity = qty, Date = System.DateTime.Today }.Save().Succeed);

        [Fact]
        public void ShowIssueLineWindow_SettlesTheStoredLinesOfTheView()
        {
            Item product = NewItem(ItemType.Manufacture);
            // An order for 3 of the product needs 6 of a.
            var wo = NewReleasedOrder(product, 3, out var a);
            // 100 in the order type's output store covers the 6 needed with room to spare.
            Stock(a, wo.WorkOrderType.OutputStore.Id, 100);

            // ShowIssueLineWindow: the selected IssueLine rows become BOM lines; IssueWorkOrderWindow's model issues them.
            var rows = DbObject<IssueLine>.Where(l => l.WorkOrderId == wo.Id).Load().ToArray();
            // One row is the input line for a and the other is the output line for the product.
            Assert.Equal(2, rows.Length);
            // Setting every row's ToIssueQty to its full Quantity makes the issue settle the order
            // completely.
            foreach (var row in rows)
                row.ToIssueQty = row.Quantity;
            var model = new IssueModel(rows.Select(r => (object)r.GetBOMLine()), null) { Input = true, Output = true };
            // Result is read right after Execute, so the command must have finished by the time it
            // returns.
            model.DoIssue.Execute(null);

            Assert.True(model.Result.Succeed, model.Result.ToString());
            wo = WorkOrder.Get(wo.Id);
            // Every BOM line must be fully issued; a's line carries a's shortcut and the remaining
            // line carries the product's.
            Assert.All(wo.BomLines, l => Assert.Equal((l.Quantity, l.ItemId == a.Id ? a.Shortcut : product.Shortcut), (l.IssueQty, l.Shortcut)));
            // The single order line records all 3 units as completed.
            Assert.Equal(3, wo.Lines.Single().CompletedQty);
            // Stock documents are counted by a description that starts with the order's shortcut.
            Assert.Equal(2, DbObject<HMDocument>.Where(d => d.Description.StartsWith(wo.Shortcut)).Count());
            // A fully issued order ends up Closed.
            Assert.Equal(WorkOrderState.Closed, wo.WorkOrderState);
        }

        [Fact]
        public void SetIssueLinesToIssueQty_TakesTheOutputThroughTheWorkOrderBomsBatch()
        {
            var wo = NewReleasedOrder(NewItem(ItemType.Manufacture), 4, out var a, 4);
            var rows = DbObject<IssueLine>.Where(l => l.WorkOrderId == wo.Id).Load().ToArray();
            rows.Single(r => r.Output).ToIssueQty = 2;

            // "Wylicz ilości do rozliczenia" on the issue-lines list's rows of the order.
            var control = new Lorvirix.Manufacture.Forms.ManufactureControl();
            // The control works on these row objects in place, which is why the assertion reads
            // rows rather than reloading from the database.
            control.Connect(rows);
            Assert.True(control.SetIssueLinesToIssueQty().Succeed);

            // 8 of a per batch of 4: 2 made take 4, as the work-order form gives.
            Assert.Equal(4m, rows.Single(r => r.ComponentId == a.Id).ToIssueQty);
        }

        [Fact]
        public void SetBomLinesToIssue_TakesTheOutputQuantityThroughTheBatchAndScrap()
        {
            Item product = NewItem(ItemType.Manufacture), a = NewItem();
            var bom = NewBom(product, 4, (a, 2));
            var line = bom.Lines.Single(l => l.ItemId == a.Id);
            // Scrap is a percentage: 10 adds a tenth of the line's quantity, so 2 of a gives the
            // 0.2 checked below.
            line.Scrap = 10;
            Assert.True(line.Save().Succeed);
            // The order is only created, not released; its BOM lines already exist.
            var created = WorkOrder.CreateWorkOrder(NewPlanLine(product, 8), NewWorkOrderType(), WorkOrderState.Accept, null);
            var lines = WorkOrder.Get((int)created.Data).BomLines;
            var output = lines.Single(l => l.Output);
            output.ToIssueQty = 3;
            output.ToIssueScrapQty = 1;
            var input = lines.Single(l => l.Input);

            // SetBomLinesToIssue (its dialog is WPF): each other line of the order line from the output's quantity and scrap.
            Invoke("SetToIssueQty", null, input, output, output.ToIssueQty + output.ToIssueScrapQty);

            // Half the batch of 8 (2 a piece per 4, scrap 10%), the scrap apart as the install leaves AddScrapToIssueQty.
            Assert.Equal((2m, 0.2m), (input.ToIssueQty, input.ToIssueScrapQty));
        }

        [Fact]
        public void DeleteTreeLine_RunsInTheHandlersTransactionScope()
        {
            Item product = NewItem(ItemType.Manufacture), a = NewItem(), b = NewItem();
            var bom = NewBom(product, 1, (a, 2));
            var parent = bom.Lines.Single(l => l.ItemId == a.Id);
            // ParentId and Level 1 make b a child of a in the BOM tree.
            Assert.True(BOMLine.AddTreeLine(bom, new BOMLine { BOM = bom, Item = b, Quantity = 1, Input = true, ParentId = parent.Id, Level = 1 }, false).Succeed);

            // ManufactureControl.DeleteTreeLine: a scope not completed leaves the lines, a completed one deletes them.
            foreach (var complete in new[] { false, true })
                using (var scope = Factory.Provider.CreateTransactionScope(TransactionScopeOption.RequiresNew, IsolationLevel.ReadUncommitted))
                {
                    // Each pass reloads the parent. After the first scope rolls back, the parent
                    // still exists, so the second delete succeeds too.
                    var deleted = BOMLine.DeleteTreeLine(BOMLine.Get(parent.Id));
                    Assert.True(deleted.Succeed, deleted.ToString());
                    if (complete) scope.Complete();
                }

            // No input line is left: deleting a also removed its child b.
            Assert.Equal(0, DbObject<BOMLine>.Where(l => l.BOMId == bom.Id && l.Input).Count());
        }

        [Fact]
        public void MoveToWorkInProgress_TakesTheDefaultStoreForAnItemWithoutOne()
        {
            Item product = NewItem(ItemType.Manufacture);
            var wo = NewReleasedOrder(product, 3, out var a);
            // The component has no store of its own, so AddComponent falls back to this default
            // work-output store.
            var store = ManufactureModule.Settings.DefaultWorkOutputStore;
            Stock(a, store.Id, 10);
            Assert.Null(a.StoreId);

            // MoveBomLinesToWorkInProgress (ManufactureControl.cs:919): AddComponent per input line, then the store's document.
            var components = new System.Collections.Generic.List<Component>();
            var result = new Result();
            // AddComponent is an instance method, so it gets a fresh control. It appends to
            // components and records failures in result, both passed by reference.
            Invoke("AddComponent", new Lorvirix.Manufacture.Forms.ManufactureControl(), wo.BomLines.Single(l => l.Input), components, result);

            Assert.True(result.Succeed, result.ToString());
            // 2 of a per unit times 3 units gives 6, placed in the default store.
            Assert.Equal((store.Id, 6m), (components.Single().StoreId.Value, components.Single().WorkOutputQty));
            // The 10 stocked in the store cover the 6 moved.
            var moved = HMDocument.CreateWorkOutputDocument(wo.Shortcut, components, store);
            Assert.True(moved.Succeed, moved.ToString());
        }

        [Fact]
        public void CreatePurchase_OnTheInstallDefaultsCoversPlanLinesWithoutAndWithAcceptedOrders()
        {
            // The install's states are checked first so that a changed setting fails here rather
            // than on the quantities.
            Assert.Equal(new[] { "None", "Accept", "Released" }, ManufactureModule.Settings.UsePurchaseWorkOrderStates.Select(s => s.Shortcut));
            Item product = NewItem(ItemType.Manufacture), a = NewItem(), b = NewItem();
            NewBom(product, 1, (a, 3));
            // No order exists for this plan line, so it counts under the state None: 3 × 2 gives 6
            // of a.
            NewPlanLine(product, 2);
            Item other = NewItem(ItemType.Manufacture);
            NewBom(other, 1, (b, 1));
            // This line has an accepted order for 4, so b is needed 1 × 4 = 4.
            Assert.True(WorkOrder.CreateWorkOrder(NewPlanLine(other, 4), NewWorkOrderType(), WorkOrderState.Accept, null).Succeed);

            // The method works over every plan line in the shared database, so the assertions
            // filter by the fresh items' ids.
            Purchase.CreateManufacturePurchase();

            Assert.Equal(new[] { 6m }, DbObject<Purchase>.Where(p => p.ItemId == a.Id).Load().Select(p => p.RequiredQty));
            Assert.Equal(new[] { 4m }, DbObject<Purchase>.Where(p => p.ItemId == b.Id).Load().Select(p => p.RequiredQty));
        }

        [Fact]
        public void UpdateItem_TakesTheArticleIntoTheItemItsBomAndLines()
        {
            Item product = NewItem(ItemType.Manufacture), a = NewItem();
            var bom = NewBom(product, 1, (a, 1));
            var article = product.Article;
            article.Shortcut = Code("NEW");
            article.Name = "Nowa nazwa";
            Assert.True(article.Save().Succeed);

            // UpdateItemWindow with every box ticked.
            var result = Item.Get(product.Id).UpdateItem(true, true, true, true);

            Assert.True(result.Succeed, result.ToString());
            var expected = (article.Shortcut, "Nowa nazwa");
            Assert.Equal(expected, (Item.Get(product.Id).Shortcut, Item.Get(product.Id).Name));
            bom = BOM.Get(bom.Id);
            Assert.Equal(expected, (bom.Shortcut, bom.Name));
            // The BOM line carrying the product itself is its output line, and it takes the new
            // code and name too.
            Assert.Equal(expected, bom.Lines.Where(l => l.ItemId == product.Id).Select(l => (l.Shortcut, l.Name)).Single());
        }

        [Fact]
        public void SetBomLinesNumbers_NumbersTheTreeAndTheFormSavesIt()
        {
            Item product = NewItem(ItemType.Manufacture), a = NewItem(), b = NewItem(), c = NewItem();
            var bom = NewBom(product, 1, (a, 1), (c, 1));
            var parent = bom.Lines.Single(l => l.ItemId == a.Id);
            Assert.True(BOMLine.AddTreeLine(bom, new BOMLine { BOM = bom, Item = b, Quantity = 1, Input = true, ParentId = parent.Id, Level = 1 }, false).Succeed);
            // The BOM is reloaded so that its Lines include the child b added above.
            bom = BOM.Get(bom.Id);

            // The grid's rows in tree order: a, its child b, c, the output.
            Orderer.Renumber(new[] { a, b, c, product }.Select(i => bom.Lines.Single(l => l.ItemId == i.Id)).ToArray());
            // Renumber only changes the line objects; saving the BOM writes them.
            Assert.True(bom.Save().Succeed);

            var lines = BOM.Get(bom.Id).Lines.OrderBy(l => l.LineNr);
            Assert.Equal(new[] { (a.Id, "1"), (b.Id, "1.1"), (c.Id, "2"), (product.Id, "3") }, lines.Select(l => (l.ItemId, l.TreeLineNr)));
        }
    }
}
