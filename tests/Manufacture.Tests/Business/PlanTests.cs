/*
 * Creates plan lines (the Manufacture type, aliased Plan) three ways and checks what they carry:
 * from a product through NewPlanLine, from the sales-order lines of one article, and from a
 * master-schedule line. One test switches on the global AutoAddSubManufactureToPlan setting, so it
 * restores the setting and deletes what it created in a finally block. The other tests leave their
 * fresh items and lines in the shared database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hydra.Enova;
using Lorvirix.Manufacture.Business;
using Worm;
using Xunit;
using static Manufacture.Tests.Business.BusinessDatabase;
using Plan = Lorvirix.Manufacture.Business.Manufacture;

namespace Manufacture.Tests.Business
{
    /// <summary>Plan lines (Manufacture) from a product, from sales-order lines and from the master schedule.</summary>
    [Collection("Business")]
    public class PlanTests
    {
        public PlanTests(BusinessDatabase db) { }

        [Fact]
        public void ProductIsAddedToThePlanWithItsDefaultBom()
        {
            var item = NewItem(ItemType.Manufacture);
            var bom = NewBom(item, 1, (NewItem(), 1));

            var plan = NewPlanLine(item, 7);

            // The plan line takes the item's only BOM, the one made by NewBom, and is not yet a
            // work order.
            Assert.Equal((item.Id, 7m, bom.Id, false), (plan.ItemId, plan.PlanQty, plan.BomId, plan.IsWorkOrder));
        }

        [Fact]
        public void ProductAddedWithItsSubManufactureGetsEachSemiProductOnce()
        {
            Item product = NewItem(ItemType.Manufacture), semi = NewItem(ItemType.Manufacture);
            BOM semiBom = NewBom(semi, 1, (NewItem(), 1)), productBom = NewBom(product, 1, (semi, 2));
            var autoAdd = ManufactureModule.Settings.AutoAddSubManufactureToPlan;
            ManufactureModule.Settings.AutoAddSubManufactureToPlan = true;
            // With the setting on, planning a product whose BOM uses a manufactured semi-product
            // also plans a child line for that semi-product.
            var plan = NewPlanLine(product, 3);
            // The children are loaded before the try so the finally block can delete them even
            // when the assertion fails.
            var children = DbObject<Plan>.Where(m => m.ManufactureParentId == plan.Id).Load().ToList();
            try
            {
                // Exactly one child is expected, even though the BOM asks for 2 of the
                // semi-product per unit.
                Assert.Equal(new[] { semi.Id }, children.Select(m => m.ItemId));
            }
            finally
            {
                // The demo version's thirty base BOMs and plan lines are shared by the collection.
                ManufactureModule.Settings.AutoAddSubManufactureToPlan = autoAdd;
                children.ForEach(m => Assert.True(m.Delete().Succeed));
                Assert.True(Plan.Get(plan.Id).Delete().Succeed);
                Assert.True(BOM.Get(productBom.Id).Delete().Succeed);
                Assert.True(BOM.Get(semiBom.Id).Delete().Succeed);
            }
        }

        [Fact]
        public void SalesOrderLinesOfAnArticleMakeOnePlanLineLinkedToThem()
        {
            var item = NewItem(ItemType.Manufacture);
            NewBom(item, 1, (NewItem(), 1));
            // A fresh document definition and a sales-order document hold the two lines; StoreId 1
            // must name an existing store for the asserted save to succeed.
            var def = new DocumentDef { Shortcut = Code("ZO"), Direction = -1 };
            Assert.True(def.Save().Succeed);
            var doc = new SalesOrderDocument { Shortcut = Code("ZO"), DocumentDefId = def.Id, Date = DateTime.Today, OperationDate = DateTime.Today, StoreId = 1 };
            var docSaved = doc.Save();
            Assert.True(docSaved.Succeed, docSaved.ToString());
            // Two lines of the same article, 3 and 5, which the plan line must sum to 8.
            foreach (var (nr, qty) in new[] { (1, 3.0), (2, 5.0) })
            {
                var lineSaved = new SalesOrderDocumentLine { DocumentId = doc.Id, LineNr = nr, OrdinalNo = nr, ArticleId = item.ArticleId.Value, Name = item.Name, Quantity = qty, Um = "szt", BaseUm = "szt" }.Save();
                Assert.True(lineSaved.Succeed, lineSaved.ToString());
            }
            // The lines saved as SalesOrderDocumentLine are read back as SalesOrderLine, the type
            // the plan method takes.
            var lines = DbObject<SalesOrderLine>.Where(l => l.DocumentId == doc.Id).Load().ToList();
            Assert.Equal(2, lines.Count);

            // ManufactureControl.AddToManufactureGroupByProduct: the remaining quantities when none is planned.
            var result = Plan.CreateManufactureFromArticle(item.ArticleId.Value, lines);

            Assert.True(result.Succeed, result.ToString());
            var plan = Plan.Get((int)result.Data);
            Assert.Equal((item.Id, 8m), (plan.ItemId, plan.PlanQty));
            // The ids are compared sorted because the order of the links is not fixed.
            Assert.Equal(lines.Select(l => l.Id).OrderBy(i => i), plan.SalesOrderLines.Select(l => l.Id).OrderBy(i => i));
            Assert.Contains(doc.Shortcut, plan.Description);
        }

        [Fact]
        public void MasterScheduleLineOfAProductIsAddedToThePlan()
        {
            var item = NewItem(ItemType.Manufacture);
            NewBom(item, 1, (NewItem(), 2));
            // The default schedule is reused when one exists; otherwise a new schedule is made.
            var schedule = MasterSchedule.Where(ms => ms.IsDefault).Get() ?? new MasterSchedule { Shortcut = Code("H"), Name = "Harmonogram", DateFrom = DateTime.Today, DateTo = DateTime.Today.AddDays(30) };
            if (schedule.IsNew)
            {
                // The later use of schedule.Id relies on SetMasterScheduleAsDefault also saving
                // the new schedule.
                var saved = schedule.SetMasterScheduleAsDefault();
                Assert.True(saved.Succeed, saved.ToString());
            }
            var product = Lorvirix.Manufacture.Business.Product.Get(item.Id);
            // PlanQty set on the product object is the quantity the schedule line takes.
            product.PlanQty = 9;

            var added = product.AddToMasterScheduleWithoutSubManufacture();

            Assert.True(added.Succeed, added.ToString());
            var line = MasterSchedule.Get(schedule.Id).ManufactureLines.Single(l => l.ItemId == item.Id);
            Assert.Equal(9, line.PlanQty);
            var toPlan = line.AddToManufacture();
            Assert.True(toPlan.Succeed, toPlan.ToString());
            var plan = Plan.Get((int)toPlan.Data);
            // The plan line is due on the schedule's DateFrom, carries 9, and names the schedule
            // in its description.
            Assert.Equal((item.Id, 9m, schedule.DateFrom), (plan.ItemId, plan.PlanQty, plan.RequiredDate));
            Assert.Contains(schedule.Shortcut, plan.Description);
        }
    }
}
