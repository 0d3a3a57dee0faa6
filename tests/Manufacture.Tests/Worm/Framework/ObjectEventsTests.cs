/*
 * Tests object-event scripts and the unit of work on their own schemas, outside the Core2
 * collection. The first test builds an inserting handler with the events editor model and stores
 * it as an ObjectEvents row. After compiling with InitObjectEvents, a handler error blocks the
 * save. The second stores a script under the program's name and finds it through BusinessObject.
 * The third rolls back a unit of work, restoring a changed Gauge and removing a new one.
 */
using System.Linq;
using Worm;
using Worm.Ui.Core;
using Xunit;

namespace Manufacture.Tests.Worm.Framework
{
    [DbTable("Gauge")]
    public class Gauge : DbObject<Gauge>
    {
        [DbField(50)]
        public string Code { get; set; }
    }

    public class ObjectEventsTests
    {
        [Fact]
        public void ObjectEventsScriptRunsOnSave_AndItsErrorStopsTheSave()
        {
            TestDatabase.Fresh<Gauge>("FwEvents").CreateTable();
            TestDatabase.Fresh<ObjectEvents>("FwEvents").CreateTable();
            // This is the editor model of the events for Gauge. Its WorkScript holds the generated
            // script source.
            var events = new DbObjectActionEvents(DbObject<Gauge>.Adapter);
            // Adds the generated handler for the inserting event to WorkScript.
            new DbObjectEventItem(events, "Przed dodaniem obiektu", DbObjectActionEvents.DbObjectActionEventType.OnDbObjectInserting).AddEventCode();
            // The condition is inserted right after the generated "e.DbObject;" line. The edit
            // only takes effect if that text is present in the generated handler.
            events.WorkScript = events.WorkScript.Replace("e.DbObject;", "e.DbObject;\n\t\tif (obj.Code == \"X\") e.Result.AddError(\"Kod X jest zabroniony\");");
            // The script is stored with its usings and its body in separate fields.
            Assert.True(new ObjectEvents { Type = typeof(Gauge).FullName, Usings = events.GetUsings(), Source = events.GetScriptWithoutUsings() }.Save().Succeed);

            // InitObjectEvents compiles the stored scripts, and its result text is the failure
            // message.
            var init = ObjectEvents.InitObjectEvents();
            Assert.True(init.Succeed, init.ToString());
            Assert.NotNull(ObjectEvents.GetInstance(new Gauge()));
            Assert.True(new Gauge { Code = "A" }.Save().Succeed);
            // The handler adds an error for code "X", so that save fails and only the "A" row
            // remains.
            Assert.True(new Gauge { Code = "X" }.Save().Fail);
            Assert.Equal(1, DbObject<Gauge>.All().Count());
        }

        [Fact]
        public void ObjectEventsScriptStoredUnderTheProgramsName_IsTheTypesScript()
        {
            TestDatabase.Fresh<ObjectEvents>("FwEvents").CreateTable();
            // Factory.AppId is global. It is saved here and put back in finally.
            var appId = Factory.AppId;
            // App.Main names the program (Factory.AppId); the object-events editor stores a script under that name.
            Factory.AppId = Lorvirix.Manufacture.Business.ManufactureModule.AppId;
            try
            {
                // The script row is stored with the program's name in Product.
                Assert.True(new ObjectEvents { Type = typeof(Gauge).FullName, Source = "//", Product = Factory.AppName }.Save().Succeed);
                // Events is found for Gauge, so a script stored under the program's name serves as
                // the type's script.
                Assert.NotNull(new BusinessObject(typeof(Gauge)).Events);
            }
            finally
            {
                Factory.AppId = appId;
            }
        }
    
        [Fact]
        public void UnitOfWorkRollbackDeletesTheInsertedAndRestoresTheChanged()
        {
            TestDatabase.Fresh<Gauge>("FwUow").CreateTable();
            var kept = new Gauge { Code = "K1" };
            kept.Save();
            var uow = new ScopeUnitOfWork(new TableAdapter[] { DbObject<Gauge>.Adapter });
            // Changing records the object before it is edited, which is what lets the rollback
            // restore "K1".
            uow.Changing(kept, OperationType.Update);
            kept.Code = "K2";
            kept.Save();
            // This insert is not announced to the unit of work, yet the rollback still removes it.
            new Gauge { Code = "N1" }.Save();

            Assert.True(uow.Rollback().Succeed);
            // After the rollback only the original row remains, with its old code.
            Assert.Equal(new[] { "K1" }, DbObject<Gauge>.All().Load().Select(g => g.Code));
        }
    }
}
