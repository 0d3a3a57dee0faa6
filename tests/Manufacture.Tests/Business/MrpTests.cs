/*
 * Tests MRP on the shared database. The semi-product test puts a line of a semi-product with its
 * own default BOM into a plant's BOM. It checks the demand made from a plan of 10 and that the
 * demand drops to zero once stock covers it. The phantom test checks the quantity of a component
 * reached through a phantom and deletes its base BOMs to stay under the demo cap. The two purchase
 * tests feed purchases or components of two suppliers into the order builders and check for one
 * new HM document and one ERP purchase order per supplier.
 */
using System.Linq;
using Hydra.Enova;
using Lorvirix.Manufacture.Business;
using Worm;
using Xunit;
using static Manufacture.Tests.Business.LaborPlant;

namespace Manufacture.Tests.Business
{
    /// <summary>
    /// 004 MRP: the semi-product balance of the plan (ManufactureControl.CreateSubManufactures) and the purchase orders by
    /// supplier (one HM document per supplier, its ERP purchase order written through Hydra).
    /// </summary>
    [Collection("Business")]
    public class MrpTests
    {
        public MrpTests(BusinessDatabase db) { }

        [Fact]
        public void CreateSubManufactures_ExplodesThePlanIntoSemiProductDemand()
        {
            var plant = new LaborPlant("MRP");
            var semi = NewItem("MRP-POL", ItemType.Manufacture);
            var semiBom = new BOM { Item = semi, Shortcut = "MRP-POL-BOM" };
            Ok(semiBom.Save());
            semi.DefaultBOM = semiBom;
            Ok(semi.Save());
            // Adds the semi-product as a line of the plant's BOM, so planning the product creates
            // demand for it.
            Ok(BOMBase<BOM>.CreateLine(plant.Bom, semi, null, 2, 10, true, false));
            Ok(plant.Bom.Reload(true));
            var plan = new Lorvirix.Manufacture.Business.Manufacture { ItemId = plant.Product.Id, BomId = plant.Bom.Id, PlanQty = 10 };
            Ok(plan.Save());

            Ok(SubManufacture.CreateSubManufactures());
            // Running twice still leaves a single demand record for the plan, so a second run adds
            // no duplicate.
            Ok(SubManufacture.CreateSubManufactures());

            var demand = DbObject<SubManufacture>.All().Load().Single(s => s.ManufactureParentId == plan.Id);
            // A plan of 10 gives 22 of the semi-product, both planned and required, taken with its
            // default BOM.
            Assert.Equal((semi.Id, 22m, 22m, semiBom.Id), (demand.ItemId, demand.PlanQty, demand.RequiredQty, demand.BomId));

            // Stock that covers the demand leaves none stored when the plan line's demand is made again.
            foreach (var store in DbObject<Store>.All().Load())
                Ok(new LotGroup { Shortcut = BusinessDatabase.Code("L"), ArticleId = semi.ArticleId.Value, StoreId = store.Id, Quantity = 100, Date = System.DateTime.Today }.Save());
            // Rebuilding for this plan keeps its one demand record but drops the required quantity
            // to 0.
            Ok(plan.CreateSubManufactures());
            Assert.Equal(0m, DbObject<SubManufacture>.All().Load().Single(s => s.ManufactureParentId == plan.Id).RequiredQty);
        }

        [Fact]
        public void PlanLineComponentsUnderAPhantomTakeThePhantomsQuantity()
        {
            Item product = BusinessDatabase.NewItem(ItemType.Manufacture), phantom = BusinessDatabase.NewItem(ItemType.Phantom), component = BusinessDatabase.NewItem();
            var phantomBom = new PhantomBOM { Item = phantom, BatchSize = 2 };
            Ok(phantomBom.Save());
            phantomBom.AddLine(component, 3);
            var phantomBase = new BOM { Type = BOMType.BaseBOM, BatchSize = 1, Item = phantom };
            Ok(phantomBase.Save());
            var productBom = BusinessDatabase.NewBom(product, 5, (Item.Get(phantom.Id), 4));
            // The plan is read back so its components come from the database.
            var plan = Lorvirix.Manufacture.Business.Manufacture.Get(BusinessDatabase.NewPlanLine(product, 10).Id);
            try
            {
                // 10 of the product need 10 × 4 / 5 = 8 of the phantom, and those 8 × 3 / 2 = 12 of its component.
                Assert.Equal(12m, plan.Components.Single(c => c.ItemId == component.Id).RequiredQty);
            }
            finally
            {
                // The demo version's thirty base BOMs are shared by the collection.
                Ok(plan.Delete());
                Ok(BOM.Get(productBom.Id).Delete());
                Ok(BOM.Get(phantomBase.Id).Delete());
            }
        }

        private static Contractor NewSupplier()
        {
            var supplier = new Contractor { Shortcut = BusinessDatabase.Code("DOST"), Name = "Dostawca" };
            Ok(supplier.Save());
            return supplier;
        }

        /// <summary>
        /// Compares the suppliers' ids with the new documents' contractors, both sorted. Each
        /// supplier must have exactly one ERP purchase order.
        /// </summary>
        private static void AssertOneOrderPerSupplier(HMDocument[] documents, params Contractor[] suppliers)
        {
            Assert.Equal(suppliers.Select(c => (int?)c.Id).OrderBy(i => i), documents.Select(d => d.ContractorId).OrderBy(i => i));
            foreach (var document in documents)
                Assert.Single(DbObject<PurchaseOrderDocument>.Where(o => o.ContractorId == document.ContractorId).Load());
        }

        [Fact]
        public void PurchaseCreatePurchaseOrderBySupplier_MakesOneOrderPerSupplier()
        {
            Contractor first = NewSupplier(), second = NewSupplier();
            var item = BusinessDatabase.NewItem();
            // Ids already present are recorded so only new documents are counted.
            var before = DbObject<HMDocument>.All().Load().Select(d => d.Id).ToArray();
            // The first supplier gets purchases of 5 and 2, the second one of 3.
            foreach (var (supplier, qty) in new[] { (first, 5m), (second, 3m), (first, 2m) })
                Ok(new Purchase { ItemId = item.Id, SupplierId = supplier.Id, RequiredQty = qty, OrderDate = System.DateTime.Today }.Save());

            Ok(Purchase.CreatePurchaseOrderBySupplier(DbObject<Purchase>.Where(p => p.ItemId == item.Id).Load(), "ZAM", null));

            var documents = DbObject<HMDocument>.All().Load().Where(d => !before.Contains(d.Id)).ToArray();
            AssertOneOrderPerSupplier(documents, first, second);
            // Sorting on ContractorId != first.Id puts the first supplier's document first: its
            // two purchases are two lines, and the second supplier has one line.
            Assert.Equal(new[] { 2, 1 }, documents.OrderBy(d => d.ContractorId != first.Id).Select(d => d.Lines.Count));
        }

        [Fact]
        public void ComponentCreatePurchaseOrderBySupplier_MakesOneOrderPerSupplier()
        {
            Contractor first = NewSupplier(), second = NewSupplier();
            // Three items with suppliers first, second and first, each saved with its supplier.
            var items = new[] { first, second, first }.Select(s => { var i = BusinessDatabase.NewItem(); i.SupplierId = s.Id; Ok(i.Save()); return i.Id; }).ToArray();
            var before = DbObject<HMDocument>.All().Load().Select(d => d.Id).ToArray();
            // Components are looked up by the items' ids.
            var components = DbObject<Component>.WhereIn(c => c.Id, items).Load();
            // Each component is marked for ordering, with a quantity of 4.
            components.ForEach(c => { c.IsOrder = true; c.OrderQty = 4; });

            Ok(Component.CreatePurchaseOrderBySupplier(components, "ZAM", null));

            // Three components from two suppliers give two documents.
            AssertOneOrderPerSupplier(DbObject<HMDocument>.All().Load().Where(d => !before.Contains(d.Id)).ToArray(), first, second);
        }
    }
}
