/*
 * Tests bill-of-materials editing against the shared business database. Each test builds its own
 * items and BOMs through the static helpers of BusinessDatabase, runs one business call, then
 * reloads the BOM or fetches it again with Get before checking what was stored. The calls covered
 * are tree lines and their children, item swaps, merging, processes and routing lines, batch
 * rescaling, substitutes and copies into calculated BOMs.
 */
using System.Linq;
using Lorvirix.Manufacture.Business;
using Worm;
using Xunit;
using static Manufacture.Tests.Business.BusinessDatabase;

namespace Manufacture.Tests.Business
{
    /// <summary>BOM lines and routing added, deleted and swapped; batch size; substitutes; calculated BOMs.</summary>
    [Collection("Business")]
    public class BomTests
    {
        /// <summary>
        /// Taking the fixture ties the class to the "Business" collection's database; the tests
        /// reach that database through the imported static helpers.
        /// </summary>
        public BomTests(BusinessDatabase db) { }

        /// <summary>
        /// Single throws when the item has no input line or more than one, so callers also assert
        /// that exactly one exists.
        /// </summary>
        private static decimal Qty(BOM bom, Item item) => bom.Lines.Single(l => l.ItemId == item.Id && l.Input).Quantity;

        [Fact]
        public void BomLineIsAddedSwappedAndDeletedWithItsChildren()
        {
            Item product = NewItem(ItemType.Manufacture), a = NewItem(), b = NewItem(), c = NewItem();
            // The BOM starts with a batch of 10 and one input line: 2 of a.
            var bom = NewBom(product, 10, (a, 2));

            // AddBomLineWindow.AddLine(BOM): a line of a plain BOM (no work-order line).
            var added = BOMLine.AddTreeLine(bom, new BOMLine { BOM = bom, WorkOrderLineId = DbObject.NullId, Item = b, Quantity = 3, Input = true }, false);
            Assert.True(added.Succeed, added.ToString());
            Assert.Equal(3, Qty(bom, b));
            // b's line becomes the parent for c, added on the next line with Level 1.
            var parent = bom.Lines.Single(l => l.ItemId == b.Id);
            Assert.True(BOMLine.AddTreeLine(bom, new BOMLine { BOM = bom, Item = c, Quantity = 1, Input = true, ParentId = parent.Id, Level = 1 }, false).Succeed);

            // BOMItemSwap.SwapBomItems (005): the input lines of the item are pointed at the other item.
            foreach (var line in DbObject<BOMLine>.Where(l => l.Type != BOMLineType.SubstituteBOMLine && l.Input == true && l.BOMId == bom.Id && l.ItemId == a.Id).Load())
            {
                line.Item = c;
                Assert.True(line.Save().Succeed);
            }
            // The lines were saved one by one, so the BOM is reloaded before it is checked.
            bom.Reload(true);
            Assert.DoesNotContain(bom.Lines, l => l.ItemId == a.Id);
            // ParentId null picks the swapped top-level line rather than c's child line under b.
            // It keeps a's quantity of 2 and takes c's shortcut.
            Assert.Equal((2m, c.Shortcut), bom.Lines.Where(l => l.ItemId == c.Id && l.ParentId == null).Select(l => (l.Quantity, l.Shortcut)).Single());

            // DeleteTreeLine takes the line's children with it.
            var deleted = BOMLine.DeleteTreeLine(BOMLine.Get(parent.Id));
            Assert.True(deleted.Succeed, deleted.ToString());
            bom.Reload(true);
            Assert.DoesNotContain(bom.Lines, l => l.ItemId == b.Id || l.ParentId == parent.Id);
            // Only the swapped line is left, because c's child line went with b's parent line.
            Assert.Single(bom.Lines, l => l.ItemId == c.Id);
        }

        [Fact]
        public void MergeBomAddsTheDefaultBomsMissingLinesToThisBomAtItsBatch()
        {
            Item product = NewItem(ItemType.Manufacture), a = NewItem(), b = NewItem();
            BOM defaultBom = NewBom(product, 10, (a, 3), (b, 1)), other = NewBom(product, 20, (a, 6));
            try
            {
                Assert.True(other.MergeBOM().Succeed);

                // b is missing from other. Scaled from the batch of 10 to the batch of 20, its
                // quantity of 1 becomes 2.
                Assert.Equal(2m, Qty(BOM.Get(other.Id), b));
                // The merge leaves the source BOM's own b line as it was.
                Assert.Single(BOM.Get(defaultBom.Id).Lines, l => l.ItemId == b.Id && l.Input);
            }
            finally
            {
                // The demo version's thirty base BOMs are shared by the collection.
                Assert.True(BOM.Get(other.Id).Delete().Succeed);
                Assert.True(BOM.Get(defaultBom.Id).Delete().Succeed);
            }
        }

        [Fact]
        public void ProcessIsSavedWithItsOperations()
        {
            var center = new WorkCenter { Shortcut = Code("WC"), Name = "Stanowisko" };
            Assert.True(center.Save().Succeed);
            var process = new Process { Shortcut = Code("P"), Name = "Proces", WorkCenter = center };
            process.Operations.Add(new Operation { OperationNr = 1, Name = "Cięcie" });

            var saved = process.Save();

            Assert.True(saved.Succeed, saved.ToString());
            // The operation has no process id of its own; it is stored under the id the process
            // gets when it is saved.
            Assert.Equal(1, DbObject<Operation>.Where(o => o.ProcessId == process.Id).Count());
        }

        [Fact]
        public void RoutingLineIsAddedWithAComponentUnderItsProcessAndDeletedWithIt()
        {
            Item product = NewItem(ItemType.Manufacture), a = NewItem();
            var bom = NewBom(product, 1);
            var center = new WorkCenter { Shortcut = Code("WC"), Name = "Stanowisko" };
            Assert.True(center.Save().Succeed);
            var process = new Process { Shortcut = Code("P"), Name = "Proces", WorkCenter = center };
            var saved = process.Save();
            Assert.True(saved.Succeed, saved.ToString());

            // AddRoutingLineWindow.AddRoutingLine, then AddBomLineWindow with the process chosen.
            bom.SetLinesNumbers();
            var routing = new RoutingLine { BOM = bom, WorkOrderLineId = DbObject.NullId, Process = process };
            saved = routing.Save();
            Assert.True(saved.Succeed, saved.ToString());
            bom.SetLinesNumbers();
            bom.Reload(true);
            var routingLine = bom.RoutingLines.Single(rl => rl.ProcessId == process.Id);
            // Setting ParentId to the routing line's id places component a under the process.
            Assert.True(BOMLine.AddTreeLine(bom, new BOMLine { BOM = bom, Item = a, Quantity = 2, Input = true, ParentId = routingLine.Id }, false).Succeed);
            Assert.Equal(routingLine.Id, bom.Lines.Single(l => l.ItemId == a.Id).ParentId);

            // Copied from a structure whose batch size is 0, the process takes the whole batch.
            var calculated = (CalculatedBOM)BOM.CopyBOMToCalculatedBOM(bom).Data;
            // These two changes are made only on the loaded object, without a save, and CopyLines
            // reads them from there. With a batch size of 0, the routing line's quantity of 1 is
            // copied as 10, the batch passed in.
            bom.BatchSize = 0;
            bom.Lines.Single(l => l.IsRoutingLine).Quantity = 1;
            BOMLine.CopyLines(bom, calculated, null, 10);
            Assert.Contains(CalculatedBOM.Get(calculated.Id).Lines, l => l.IsRoutingLine && l.Quantity == 10);

            // As with a tree line, deleting the routing line takes its component a with it.
            var deleted = BOMLine.DeleteTreeLine(BOMLine.Get(routingLine.Id));

            Assert.True(deleted.Succeed, deleted.ToString());
            bom.Reload(true);
            Assert.Empty(bom.RoutingLines);
            Assert.DoesNotContain(bom.Lines, l => l.ItemId == a.Id);
        }

        [Fact]
        public void BatchSizeRescalesTheLinesAndZeroIsRefused()
        {
            Item product = NewItem(ItemType.Manufacture), a = NewItem();
            var bom = NewBom(product, 5, (a, 2));

            var result = bom.SetBatchSize(10);

            Assert.True(result.Succeed, result.ToString());
            bom = BOM.Get(bom.Id);
            Assert.Equal(10, bom.BatchSize);
            // Going from a batch of 5 to 10 doubles the line: 2 × 10 / 5 = 4.
            Assert.Equal(4, Qty(bom, a));
            bom.BatchSize = 0;
            // With a current batch size of 0 there is nothing to rescale from, so the call fails.
            Assert.True(bom.SetBatchSize(3).Fail);
        }

        [Fact]
        public void SubstituteInStockReplacesTheItemOfTheLineByItsFactor()
        {
            Item product = NewItem(ItemType.Manufacture), a = NewItem(), c = NewItem(), d = NewItem();
            var bom = NewBom(product, 1, (a, 3));
            Assert.True(new SubstituteItem { ItemId = a.Id, SubstituteItemId = d.Id, Factor = 1 }.Save().Succeed);
            Assert.True(new SubstituteItem { ItemId = a.Id, SubstituteItemId = c.Id, Factor = 2 }.Save().Succeed);
            // Only c has stock: 10 in store 1, which covers the 6 needed. d has none.
            Assert.True(new global::Hydra.Enova.LotGroup { Shortcut = Code("L"), ArticleId = c.ArticleId.Value, StoreId = 1, Quantity = 10, Date = System.DateTime.Today }.Save().Succeed);
            var line = BOMLine.Get(bom.Lines.Single(l => l.ItemId == a.Id).Id);
            line.ToIssueQty = 3;

            var result = line.UseSubstitute();

            // d has no stock; c covers 3 x 2.
            Assert.Contains("Zastosowano Zamiennik " + c.Shortcut, result.ToString());
            // Both the BOM quantity and the quantity to issue take the factor: 3 × 2 = 6.
            Assert.Equal((c.Id, 6m, 6m), (line.ItemId, line.Quantity, line.ToIssueQty));
        }

        [Fact]
        public void CalculatedBomIsACopyOfTheBaseBom()
        {
            Item product = NewItem(ItemType.Manufacture), a = NewItem(), b = NewItem();
            var bom = NewBom(product, 4, (a, 2), (b, 1.5m));

            var result = BOM.CopyBOMToCalculatedBOM(bom);

            Assert.True(result.Succeed, result.ToString());
            var calculated = Assert.IsType<CalculatedBOM>(result.Data);
            calculated = CalculatedBOM.Get(calculated.Id);
            Assert.Equal(BOMType.CalculatedBOM, calculated.Type);
            Assert.Equal(4, calculated.BatchSize);
            // The input lines are ordered by LineNr, so the copy must keep both the items and
            // their line order.
            Assert.Equal(new[] { (a.Id, 2m), (b.Id, 1.5m) }, calculated.Lines.Where(l => l.Input).OrderBy(l => l.LineNr).Select(l => (l.ItemId, l.Quantity)));
        }
    }
}
