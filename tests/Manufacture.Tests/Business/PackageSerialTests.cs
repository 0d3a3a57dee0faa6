/*
 * Checks serial-number assembly: a second serial with the same definition and number is refused,
 * and MountComponents fails both for an available unit and for a unit in assembly that has no
 * children. On a unit in assembly with children, it returns the unit to available, marks each
 * child mounted and writes an event on the unit and on the children. Fresh re-reads a serial by
 * number so each check sees the stored state, not the in-memory object.
 */
using System.Linq;
using Lorvirix.Manufacture.Business;
using Worm;
using Xunit;
using static Manufacture.Tests.Business.LaborPlant;

namespace Manufacture.Tests.Business
{
    /// <summary>004 serial numbers: a unit in assembly mounts its components (states and events), with the rules it rests on.</summary>
    [Collection("Business")]
    public class PackageSerialTests
    {
        public PackageSerialTests(BusinessDatabase db) { }

        private static Serial Fresh(string number) => DbObject<Serial>.Where(s => s.Number == number).Get();

        [Fact]
        public void MountComponents_MountsTheChildrenOfAUnitInAssembly_AndRefusesOtherwise()
        {
            var definition = new SerialDefinition { Shortcut = "SN-PUMP" };
            Ok(definition.Save());
            var unit = new Serial { Definition = definition, Number = "PUMP-1" };
            Ok(unit.Save());
            Assert.Equal(SerialStateType.Avaiable, unit.State.Type);
            Assert.True(new Serial { Definition = definition, Number = "PUMP-1" }.Save().Fail);
            Assert.True(unit.MountComponents().Fail);

            unit.State = SerialState.Get(SerialStateType.InAssembly);
            Ok(unit.Save());
            // The unit is in assembly but has no children yet, so mounting still fails.
            Assert.True(Fresh("PUMP-1").MountComponents().Fail);
            foreach (var number in new[] { "MOTOR-1", "SEAL-1" })
                Ok(new Serial { Definition = definition, Number = number, Parent = unit }.Save());

            Ok(Fresh("PUMP-1").MountComponents());

            Assert.Equal(SerialStateType.Avaiable, Fresh("PUMP-1").State.Type);
            Assert.All(new[] { "MOTOR-1", "SEAL-1" }, n => Assert.Equal(SerialStateType.Mounted, Fresh(n).State.Type));
            Assert.Contains(Fresh("PUMP-1").Events, e => e.Description == "Montaż - Test OK");
            Assert.Contains(Fresh("SEAL-1").Events, e => e.Description == "Montaż");
        }
    }
}
