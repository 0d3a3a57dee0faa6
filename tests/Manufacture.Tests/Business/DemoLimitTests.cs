/*
 * Tests two business rules on the shared database: the demo version's cap on base BOMs, and a
 * work-order issue whose quantity plus scrap is more than the stock. Data comes from the
 * statically imported BusinessDatabase helpers. The BOM test deletes every BOM it added, because
 * the cap counts base BOMs across the whole collection and later tests still need room under it.
 */
using System.Collections.Generic;
using System.Linq;
using Lorvirix.Manufacture.Business;
using Worm;
using Xunit;
using static Manufacture.Tests.Business.BusinessDatabase;

namespace Manufacture.Tests.Business
{
    /// <summary>The rules under the jobs: the demo version's limit, quantities with scrap against stock.</summary>
    [Collection("Business")]
    public class DemoLimitTests
    {
        /// <summary>
        /// The fixture is taken but not kept, since every helper used here is static.
        /// </summary>
        public DemoLimitTests(BusinessDatabase db) { }

        [Fact]
        public void DemoVersionRefusesANewBomOverThirtyOfItsType()
        {
            // The cap is only tested without a licence, that is, on the demo version.
            Assert.Null(ManufactureModule.Licence);
            var product = NewItem(ItemType.Manufacture);
            var added = new List<BOM>();
            try
            {
                // Saves base BOMs until more than thirty exist. Starting from 12, for example, it
                // adds 19 and stops at 31, so the next save is over the limit.
                while (BOM.Where(b => b.Type == BOMType.BaseBOM).Count() <= 30)
                    added.Add(NewBom(product, 1));

                // Save returns its result rather than throwing, and the refusal text is read from
                // ToString.
                var refused = new BOM { Type = BOMType.BaseBOM, BatchSize = 1, Item = product }.Save();

                Assert.Contains("Przekroczono dozwoloną ilość Struktur dla wersji demonstracyjnej!", refused.ToString());
                // The count is still 31, so the refused BOM was not written.
                Assert.Equal(31, BOM.Where(b => b.Type == BOMType.BaseBOM).Count());
            }
            finally
            {
                // Get may find nothing, hence the null check. Removing the added BOMs brings the
                // shared count back down.
                foreach (var bom in added)
                    BOM.Get(bom.Id)?.Delete();
            }
        }

        [Fact]
        public void IssueIsRefusedWhenQuantityWithScrapExceedsTheStock()
        {
            // The product's BOM uses 2 of the component per unit, so a work order of 1 needs 2.
            Item product = NewItem(ItemType.Manufacture), a = NewItem();
            NewBom(product, 1, (a, 2));
            var created = WorkOrder.CreateWorkOrder(NewPlanLine(product, 1), NewWorkOrderType(), WorkOrderState.Released, null);
            Assert.True(created.Succeed, created.ToString());
            var wo = WorkOrder.Get((int)created.Data);
            // The lot of 2 is placed in the work-order type's output store, and only 2 are on
            // stock there.
            Assert.True(new global::Hydra.Enova.LotGroup { Shortcut = Code("L"), ArticleId = a.ArticleId.Value, StoreId = wo.WorkOrderType.OutputStore.Id, Quantity = 2, Date = System.DateTime.Today }.Save().Succeed);
            var line = wo.BomLines.Single(l => l.ItemId == a.Id);
            line.ToIssueQty = 2;
            // 2 plus 0.5 of scrap makes 2.5, which is more than the 2 on stock.
            line.ToIssueScrapQty = 0.5m;

            var refused = WorkOrder.CreateIssue(new[] { line }, true, false);

            Assert.Contains("Brak ilości w magazynie", refused.ToString());
            // A refused issue leaves nothing issued on the line.
            Assert.Equal(0, BOMLine.Get(line.Id).IssueQty);
            // Without scrap, 2 against 2 on stock fits, and the whole 2 is issued.
            line.ToIssueScrapQty = 0;
            Assert.True(WorkOrder.CreateIssue(new[] { line }, true, false).Succeed);
            Assert.Equal(2, BOMLine.Get(line.Id).IssueQty);
        }
    }
}
