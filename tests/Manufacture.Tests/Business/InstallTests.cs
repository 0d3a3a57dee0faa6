/*
 * Checks what the fixture's install and init leave in a new database: every registered module
 * table, the stand tables, the notification setting, one custom state per WorkOrderState value,
 * ten default events, a serial state for each type except None, and an existing system location. A
 * second install must not duplicate the events. Another test drops a labour column and has the
 * pre-fixer restore it. The licence test refuses a company with no activated licence, then resets
 * every static so the rest of the collection runs on the demo version.
 */
using System;
using System.Linq;
using Hydra.Enova;
using Lorvirix.Manufacture.Business;
using Lorvirix.Manufacture.Location;
using Worm;
using Worm.Authentication;
using Worm.Settings;
using Xunit;

namespace Manufacture.Tests.Business
{
    /// <summary>A new database installed as the program does it, and the licence check at login.</summary>
    [Collection("Business")]
    public class InstallTests
    {
        /// <summary>
        /// Kept so the fixture's install and init results can be asserted.
        /// </summary>
        private readonly BusinessDatabase _db;

        public InstallTests(BusinessDatabase db) { _db = db; }

        [Fact]
        public void NewDatabaseGetsTablesSettingsStatesEventsAndSerialStates()
        {
            Assert.True(_db.InstallResult.Succeed, _db.InstallResult.ToString());
            Assert.True(_db.InitResult.Succeed, _db.InitResult.ToString());
            Assert.All(WormModule.RegisteredModulesAdapters, a => Assert.True(a.TableExists(), a.TableName));
            Assert.True(Stand.Adapter.TableExists() && StandDef.Adapter.TableExists());
            Assert.True(Setting.GetValue("System.UseNotification", false));
            Assert.True(ManufactureModule.Settings.WorkOrderCustomStateCreated && ManufactureModule.Settings.DefaultEventsCreated);
            // One custom state per enum value: five values would give five states.
            Assert.Equal(Enum.GetValues(typeof(WorkOrderState)).Length, WorkOrderCustomState.All().Count());
            Assert.Equal(10, Event.All().Count());
            // None is left out and has no serial state to look up.
            Assert.All(Enum.GetValues(typeof(SerialStateType)).Cast<SerialStateType>().Where(t => t != SerialStateType.None), t => Assert.NotNull(SerialState.Get(t)));
            // IsNew being false shows the system location came from the install, not from this
            // call.
            Assert.False(Location.GetOrCreateSystem().IsNew);
            // A database installed without stores has no store keys, and its lists are empty.
            Assert.Empty(new Lorvirix.Manufacture.Business.Settings { Dictionary = new System.Collections.Generic.Dictionary<string, Setting>() }.ProductStores);

            // A second install (an upgrade of the same version) keeps one of each.
            Assert.True(WormModule.InstallModules().Succeed);
            // The reinstall leaves the ten events at ten.
            Assert.Equal(10, Event.All().Count());
        }

        [Fact]
        public void PreFixerConvertsAnOlderLaborTableInOneTransaction()
        {
            var adapter = DbObject<WorkOrderLabor>.Adapter;
            var provider = Factory.Provider;
            // Dropping StartDate makes the labour table look like an older one. ObjectName formats
            // each name for the provider.
            provider.ExecuteNonQuery("ALTER TABLE " + provider.ObjectName(adapter.TableName) + " DROP COLUMN " + provider.ObjectName(nameof(WorkOrderLabor.StartDate)));
            Assert.False(adapter.FieldExists(nameof(WorkOrderLabor.StartDate)));
            // The fixer reports into this result instead of returning one.
            var result = new Result();

            // ALTER TABLE and UPDATE in a RequiresNew scope (PreManufactureFixer.ExecuteInTransaction).
            new PreManufactureFixer().ChangeLaborTables88331_7213(result);

            Assert.True(result.Succeed, result.ToString());
            Assert.True(adapter.FieldExists(nameof(WorkOrderLabor.StartDate)));
            // The restored column leaves the table matching the adapter's definition.
            Assert.True(adapter.IsTableUpToDate());
        }

        [Fact]
        public void LicenceOfACompanyWithAForeignIdIsRefusedAndNoneGivesTheDemoVersion()
        {
            // The NIP attribute and the company hold the same VAT number.
            var nip = new ConfigAttribute { Name = "NIP", ValueText = "526-000-12-46" };
            var company = new Company { Shortcut = "54321", Name = "Firma", VatRegNo = nip.ValueText };
            Assert.True(nip.Save().Succeed && company.Save().Succeed);
            try
            {
                // Both statics are cleared, so the check starts with nothing set.
                ManufactureModule.ForeignId = ManufactureModule.CompanyVatReg = null;
                var refused = ManufactureModule.CheckLicence();
                Assert.True(refused.Fail);
                Assert.Contains("Brak aktywowanej licencji systemu Lorvirix Produkcja", refused.ToString());
                // The refusal names the company by its shortcut.
                Assert.Contains("54321", refused.ToString());
                // A licence object is set even on refusal, but it cannot run.
                Assert.False(ManufactureModule.Licence.CanRun);
            }
            finally
            {
                // Cleanup removes the data and resets all three statics. The demo-limit test
                // expects Licence to be null.
                nip.Delete();
                company.Delete();
                ManufactureModule.ForeignId = ManufactureModule.CompanyVatReg = null;
                ManufactureModule.Licence = null;
            }

            // With no company left, the check succeeds, sets no licence and allows a single
            // session.
            var demo = ManufactureModule.CheckLicence();
            Assert.True(demo.Succeed, demo.ToString());
            Assert.Null(ManufactureModule.Licence);
            Assert.Equal(1, Session.MaxSessions);
        }
    }
}
