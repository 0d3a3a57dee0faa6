/*
 * Tests how locations hold lot stock through Location.Move, MoveIssued, Save and Delete, on the
 * database shared by the "Business" collection. Each test makes its own locations and lots under
 * unique shortcuts, moves quantities, then reads back Stock rows and LocationOperation records.
 * The constructor takes the BusinessDatabase fixture so the collection's database exists before
 * any test runs, and keeps nothing from it.
 */
using System.Linq;
using Hydra.Enova;
using Lorvirix.Manufacture.Business;
using Lorvirix.Manufacture.Location;
using Worm;
using OperationType = Lorvirix.Manufacture.Location.OperationType;
using Xunit;

namespace Manufacture.Tests.Business
{
    /// <summary>006 locations and lot stock: moves, the system location, validation on save and cleanup on delete.</summary>
    [Collection("Business")]
    public class LocationTests
    {
        public LocationTests(BusinessDatabase db) { }

        /// <summary>
        /// The store defaults to 1, so saving two locations with one shortcut through this helper
        /// fails the duplicate rule tested last.
        /// </summary>
        private static Location Saved(string shortcut, int? storeId = 1)
        {
            var location = new Location { Shortcut = shortcut, StoreId = storeId };
            Ok(location.Save());
            return location;
        }

        /// <summary>
        /// The Result's text becomes the assertion message, so a failing move or save shows why.
        /// </summary>
        private static void Ok(Result result) => Assert.True(result.Succeed, result.ToString());

        /// <summary>
        /// A missing stock row counts as 0, so an emptied stock reads 0 here while Stock.Get
        /// returns null.
        /// </summary>
        private static double Qty(Location location, LotGroup lot) => Stock.Get(location, lot)?.Quantity ?? 0;

        [Fact]
        public void Move_ReceivesShiftsAndIssuesLotStock_AndRefusesMoreThanHeld()
        {
            Location a = Saved("LOC-A"), b = Saved("LOC-B");
            var lot = new LotGroup { Shortcut = "P-001", ArticleId = 7 };

            // A null source receives and a null target issues: a gets 10, shifts 4 to b (a 6, b
            // 4), and b issues its 4, which leaves b with no row.
            Ok(Location.Move(null, a, lot, 10));
            Ok(Location.Move(a, b, lot, 4));
            Ok(Location.Move(b, null, lot, 4));

            Assert.Equal(6, Qty(a, lot));
            Assert.Null(Stock.Get(b, lot));
            // Ordering by Id gives insertion order: a's receipt, then its shift.
            Assert.Equal(new[] { OperationType.Income, OperationType.Shift },
                a.OperationsCommand.Load().OrderBy(o => o.Id).Select(o => o.Type));
            Assert.Equal(OperationType.Outcome, b.OperationsCommand.Load().OrderBy(o => o.Id).Last().Type);

            // 7 is more than the 6 a holds, so the move fails. The full 6 then empties a and puts
            // 6 on b.
            Assert.True(Location.Move(a, b, lot, 7).Fail);
            Ok(Location.Move(a, b, lot, 6));
            Assert.Null(Stock.Get(a, lot));
            Assert.Equal(6, Qty(b, lot));
            // Receipt, shift, issue and shift make four operations for this lot.
            Assert.Equal(4, LocationOperation.Where(o => o.Ware == "P-001").Count());
        }

        [Fact]
        public void FifoLocation_AddsOntoItsNewestRow_AndIssuesOnlyFromTheOldest()
        {
            var location = new Location { Shortcut = "LOC-FIFO", StoreId = 1, StockType = StockIssueType.Fifo };
            Ok(location.Save());
            LotGroup a = new LotGroup { Shortcut = "F-A", ArticleId = 3 }, b = new LotGroup { Shortcut = "F-B", ArticleId = 3 };

            // A receipt of a lot adds onto the newest row when that row holds the same lot: 5+3
            // makes 8. After b's row, a's 1 opens a new row.
            Ok(Location.Move(null, location, a, 5));
            Ok(Location.Move(null, location, a, 3));
            Ok(Location.Move(null, location, b, 2));
            Ok(Location.Move(null, location, a, 1));
            Assert.Equal(new[] { ("F-A", 8d), ("F-B", 2d), ("F-A", 1d) }, location.StocksCommand.OrderBy(s => s.Id).Load().Select(s => (s.Ware, s.Quantity)));

            // a holds 9 in all, but only the oldest row (8) can be issued, so 9 fails.
            Assert.True(Location.Move(location, null, a, 9).Fail);
            Ok(Location.Move(location, null, a, 8));
            // With a's 8 gone, b's row is the oldest, so a's 1 is refused until b's 2 is issued.
            Assert.True(Location.Move(location, null, a, 1).Fail);
            Ok(Location.Move(location, null, b, 2));
            Ok(Location.Move(location, null, a, 1));
            Assert.Empty(location.StocksCommand.Load());
        }

        [Fact]
        public void MoveIssued_IssuesTheLotsOfBomLinesFromTheirLocations()
        {
            Location a = Saved("LOC-ISS");
            var lot = new LotGroup { Shortcut = "P-ISS", ArticleId = 8 };
            Ok(Location.Move(null, a, lot, 5));
            var line = new BOMLine();
            line.LotIssues.Add(new LotIssue { LotGroup = lot, Quantity = 2, LocationShortcut = "LOC-ISS" });
            // Only the 2 from LOC-ISS leave a (5 to 3). The issue naming an unknown location
            // changes nothing here, and the call still succeeds.
            line.LotIssues.Add(new LotIssue { LotGroup = lot, Quantity = 1, LocationShortcut = "NO-SUCH" });

            Ok(Location.MoveIssued(new[] { line }));

            Assert.Equal(3, Qty(a, lot));
            var tooMuch = new BOMLine();
            tooMuch.LotIssues.Add(new LotIssue { LotGroup = lot, Quantity = 4, LocationShortcut = "LOC-ISS" });
            // 4 is more than 3 held: the call fails and the stock stays at 3.
            Assert.True(Location.MoveIssued(new[] { tooMuch }).Fail);
            Assert.Equal(3, Qty(a, lot));
        }

        [Fact]
        public void SystemLocation_IsCreatedByModuleInit()
        {
            var system = Location.Where(l => l.IsSystem).Load();
            Assert.Equal("Nierozłożone", Assert.Single(system).Shortcut);
        }

        [Fact]
        public void Save_RefusesDuplicateShortcutInStoreAndMachineWithoutMachine_DeleteClearsStock()
        {
            var first = Saved("LOC-DUP", 1);
            Assert.True(new Location { Shortcut = "LOC-DUP", StoreId = 1 }.Save().Fail);
            Ok(new Location { Shortcut = "LOC-DUP", StoreId = 2 }.Save());
            // A Machine location saved without its machine is refused.
            Assert.True(new Location { Shortcut = "LOC-M", Type = LocationType.Machine }.Save().Fail);
            var store = new Location { Shortcut = "LOC-S", EntityId = 5 };
            Ok(store.Save());
            // A location of the default type saves, but the EntityId it was given is cleared.
            Assert.Null(store.EntityId);

            var lot = new LotGroup { Shortcut = "P-DEL", ArticleId = 9 };
            Ok(Location.Move(null, first, lot, 3));
            // Deleting a location that holds stock removes its stock rows and its operations for
            // the lot.
            Ok(first.Delete());
            Assert.Equal(0, Stock.Where(s => s.Ware == "P-DEL").Count());
            Assert.Equal(0, LocationOperation.Where(o => o.Ware == "P-DEL").Count());
        }
    }
}
