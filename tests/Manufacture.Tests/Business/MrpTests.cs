using System.Linq;
using Lorvirix.Manufacture.Business;
using Worm;
using Xunit;
using static Manufacture.Tests.Business.LaborPlant;

namespace Manufacture.Tests.Business
{
    /// <summary>
    /// 004 MRP: the semi-product balance of the plan (ManufactureControl.CreateSubManufactures). Purchase orders by supplier are
    /// blocked: Worm's Validate (011 DbObject.cs:76) refuses HMDocument's null ParentId/ContractorId flagged Required|Optional.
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
            Ok(BOMBase<BOM>.CreateLine(plant.Bom, semi, null, 2, 10, true, false));
            Ok(plant.Bom.Reload(true));
            var plan = new Lorvirix.Manufacture.Business.Manufacture { ItemId = plant.Product.Id, BomId = plant.Bom.Id, PlanQty = 10 };
            Ok(plan.Save());

            Ok(SubManufacture.CreateSubManufactures());
            Ok(SubManufacture.CreateSubManufactures());

            var demand = DbObject<SubManufacture>.All().Load().Single(s => s.ManufactureParentId == plan.Id);
            Assert.Equal((semi.Id, 22m, 22m, semiBom.Id), (demand.ItemId, demand.PlanQty, demand.RequiredQty, demand.BomId));
        }
    }
}
