/*
 * Builds a small plant on the business database. Each save goes through Ok, so a failed step stops
 * the test and shows its result text. The chain runs in order: a work centre, a machine in it, a
 * process with a six-minute, one-item norm on that machine, a manufacture item with its article, a
 * BOM with one routing line of the process, a work order and a line of 10 from the BOM. The code
 * prefixes every shortcut so plants built with different codes do not clash, and the properties
 * expose each saved object to the tests.
 */
using System.Linq;
using Hydra.Core;
using Hydra.Enova;
using Lorvirix.Manufacture.Business;
using Worm;
using Xunit;

namespace Manufacture.Tests.Business
{
    /// <summary>A small plant on the business database: a work centre with a machine, a product whose BOM has one process, and a work order line of it.</summary>
    public class LaborPlant
    {
        public WorkCenter WorkCenter { get; }
        public Machine Machine { get; }
        public Process Process { get; }
        public Item Product { get; }
        public BOM Bom { get; }
        public WorkOrder WorkOrder { get; }
        public WorkOrderLine Line { get; }
        /// <summary>
        /// Reads the routing line back from the line's BOM. Single throws unless there is exactly
        /// one.
        /// </summary>
        public RoutingLine Routing => Line.BOM.RoutingLines.Single();

        /// <summary>
        /// Asserts success and uses the result text as the failure message.
        /// </summary>
        public static void Ok(Result result) => Assert.True(result.Succeed, result.ToString());

        /// <summary>An item of the type with its ERP article.</summary>
        public static Item NewItem(string code, ItemType type)
        {
            // Each call saves a new unit for its article.
            var unit = new UnitOfMeasure { Shortcut = "szt" };
            Ok(unit.Save());
            var article = new Article { Shortcut = code, Name = "Indeks " + code, UnitOfMeasure = unit };
            Ok(article.Save());
            var item = new Item { Shortcut = code, Name = "Indeks " + code, Type = type, ArticleId = article.Id };
            Ok(item.Save());
            return item;
        }

        public LaborPlant(string code)
        {
            WorkCenter = new WorkCenter { Shortcut = code + "-WC", Name = "Gniazdo " + code };
            Ok(WorkCenter.Save());
            Machine = new Machine { Shortcut = code + "-M", Name = "Maszyna " + code, WorkCenter = WorkCenter };
            Ok(Machine.Save());
            Process = new Process { Shortcut = code + "-P", Name = "Proces " + code };
            Process.WorkCenters.Add(WorkCenter);
            Process.Norms.Add(new Norm { MachineId = Machine.Id, WorkCenterId = WorkCenter.Id, CycleTime = new System.TimeSpan(0, 6, 0), ItemsPerCycle = 1 });
            Ok(Process.Save());
            Product = NewItem(code, ItemType.Manufacture);
            Bom = new BOM { Item = Product, Shortcut = code + "-BOM" };
            Ok(Bom.Save());
            Ok(new RoutingLine { BOMId = Bom.Id, LineNr = 1, Shortcut = code + "-10", Type = BOMLineType.RoutingLine,
                Process = Process, WorkCenter = WorkCenter }.Save());
            // The routing line was saved by BOMId alone, so the BOM is reloaded to carry it.
            Ok(Bom.Reload(true));
            // The work-order type is built inline with the work order.
            WorkOrder = new WorkOrder { Shortcut = "ZP/" + code, WorkOrderType = new WorkOrderType { WorkOrderName = "ZP" } };
            Ok(WorkOrder.Save());
            // The created line comes back in the result's Data, with a quantity of 10.
            var created = WorkOrderLine.CreateLine(WorkOrder, Product, Bom, 10);
            Ok(created);
            Line = (WorkOrderLine)created.Data;
        }
    }
}
