/*
 * Tests stands. The constructor makes sure the stand tables and the WZK type exist and saves a new
 * manufacture StandDef for each test instance. NewStand saves stands of that definition. One test
 * moves quantities of a work-order line between stands, refuses moves over the quantity on a stand
 * and empties a stand with Dump. Another links a stand to a store document and its line, where
 * only one planned link to the same document is allowed. The last checks the shortcut and EAN
 * given to a stand saved without a shortcut.
 */
using System.Linq;
using Hydra.Core;
using Hydra.Enova;
using Lorvirix.Manufacture.Business;
using Lorvirix.Manufacture.Location;
using Worm;
using Xunit;
using static Manufacture.Tests.Business.LaborPlant;

namespace Manufacture.Tests.Business
{
    /// <summary>006 stands (carts): numbering, moves of work-order lines between them, dumps and links to sales orders.</summary>
    [Collection("Business")]
    public class LocationStandTests
    {
        private readonly StandDef _def;

        public LocationStandTests(BusinessDatabase db)
        {
            foreach (var adapter in new StandModule().RegisteredAdapters)
                if (!adapter.TableExists())
                    Ok(adapter.UpdateTable());
            // The type is reused if it exists. It is saved in either case.
            var type = StandType.Get("WZK") ?? StandType.Create("WZK", "Wózek", false);
            Ok(type.Save());
            _def = new StandDef { Ai = StandAi.Manufacture, Type = type };
            Ok(_def.Save());
        }

        private Stand NewStand(string shortcut)
        {
            var stand = new Stand(_def) { Shortcut = shortcut };
            Ok(stand.Save());
            return stand;
        }

        [Fact]
        public void Move_CarriesWorkOrderLineQuantitiesBetweenStands_AndDumpEmptiesOne()
        {
            var plant = new LaborPlant("STD");
            Stand first = NewStand("W1"), second = NewStand("W2");
            // The EAN is ST plus the Id padded to seven digits: Id 42 gives ST0000042.
            Assert.Equal($"ST{second.Id:D7}", second.Ean);

            // A null source puts 5 onto the first stand from nowhere.
            Ok(Stand.Move(null, first, plant.Line, 5));
            Ok(Stand.Move(first, second, plant.Line, 2));
            // Moving 2 leaves 5 − 2 = 3 on the first stand and 2 on the second.
            Assert.Equal(3, first.Stocks.Single(s => s.WorkOrderLineId == plant.Line.Id).Quantity);
            Assert.Equal(2, second.Stocks.Single().Quantity);

            // 4 is more than the 3 left on the first stand, so the move fails.
            Assert.True(Stand.Move(first, second, plant.Line, 4).Fail);
            Ok(StandOperation.Dump(first));
            Assert.Empty(first.Stocks);
            // After the dump the first stand holds nothing, so even 1 cannot move. A move with
            // neither stand also fails.
            Assert.True(Stand.Move(first, second, plant.Line, 1).Fail);
            Assert.True(Stand.Move(null, null, plant.Line, 1).Fail);
        }

        [Fact]
        public void AddLink_RefusesASecondPlannedLinkToTheSameParent_WhileAssignedLinksRepeat()
        {
            var store = new Store { Shortcut = "MAG-ST" };
            Ok(store.Save());
            var def = new DocumentDef { Shortcut = "ZO-ST", Direction = -1 };
            Ok(def.Save());
            var document = new StoreDocument { DocumentDef = def, Store = store, Date = System.DateTime.Today };
            document.Lines.Add(new StoreDocumentLine { Quantity = 3 });
            Ok(document.Save());
            var line = document.Lines.Single();
            var stand = NewStand("W3");

            // A planned link to the document for 3 succeeds. A second planned link to the same
            // document is refused.
            Ok(stand.AddLink(document, StandParent.Document, 3));
            Assert.True(stand.AddLink(document, StandParent.Document, 1).Fail);
            // Assigned links to the same line can repeat, here for 2 and then 1.
            Ok(stand.AddAssignedLink(line, 2));
            Ok(stand.AddAssignedLink(line, 1));
            // A planned link to the line may have no quantity. After it, another assigned link to
            // the line fails.
            Ok(stand.AddLink(line, StandParent.DocumentLine, null));
            Assert.True(stand.AddAssignedLink(line, 1).Fail);

            var links = stand.ParentLinks.Load();
            // The four saved links, in Id order, as type, document, line and quantity.
            Assert.Equal(new[] { (LinkType.Planned, (int?)document.Id, (int?)null, (int?)3), (LinkType.Assigned, null, line.Id, 2),
                (LinkType.Assigned, null, line.Id, 1), (LinkType.Planned, null, line.Id, null) },
                links.OrderBy(l => l.Id).Select(l => (l.Type, l.DocumentId, l.DocumentLineId, l.Quantity)));
        }

        [Fact]
        public void Save_NumbersANewStandWithoutShortcut_ByAiTypeAndNextId()
        {
            // With no shortcut, the save numbers the stand STP, then the type shortcut WZK, then
            // the Id padded to seven digits: Id 5 gives STPWZK0000005.
            var stand = NewStand(null);

            Assert.Equal(($"STPWZK{stand.Id:D7}", $"ST{stand.Id:D7}"), (stand.Shortcut, stand.Ean));
            // The generated shortcut finds the same stand.
            Assert.Equal(stand.Id, Stand.Get(stand.Shortcut).Id);
        }
    }
}
