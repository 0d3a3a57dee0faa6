/*
 * Checks the modules registered by the Core2 fixture. One test confirms that their tables were
 * created, that the tables count as up to date, and that InitModules runs PartsModule.Init once.
 * The other drops a column, sees it reported as outdated, and repairs it through InstallModules.
 */
using System.Linq;
using Worm;
using Worm.Notification;
using Xunit;

namespace Manufacture.Tests.Worm.Core2
{
    [Collection("Core2")]
    public class ModuleTests
    {
        private readonly Core2Database _db;

        public ModuleTests(Core2Database db) => _db = db;

        [Fact]
        public void RegisteredModules_CreateTheirTablesOnANewDatabase_AndInitialise()
        {
            // The install result's text is the failure message, so an install error shows up here
            // rather than in the fixture.
            Assert.True(_db.InstallResult.Succeed, _db.InstallResult.ToString());
            var adapters = WormModule.RegisteredModulesAdapters.ToList();
            Assert.Contains(DbObject<Notification>.Adapter, adapters);
            // Every module adapter must also be known to Factory.RegisteredAdapters, not only to
            // WormModule.
            Assert.All(adapters, a => Assert.Contains(a, Factory.RegisteredAdapters));
            Assert.All(adapters, a => Assert.True(a.TableExists(), a.TableName));
            Assert.True(WormModule.AreModulesTablesUpToDate());

            // The counter is static and may already be above zero from earlier calls. The test
            // therefore expects exactly one more than the value read here.
            int inits = PartsModule.InitCount;
            var init = WormModule.InitModules();
            // The notifier is stopped again right after initialising, as the fixture does.
            Notifier.Stop();
            Assert.True(init.Succeed, init.ToString());
            Assert.Equal(inits + 1, PartsModule.InitCount);
        }

        [Fact]
        public void OutdatedTable_IsListedByTheUpdateBatch_AndFixedByInstall()
        {
            var adapter = DbObject<Part>.Adapter;
            // Dropping Price makes the Part table differ from its mapped fields.
            adapter.Provider.ExecuteNonQuery("ALTER TABLE " + adapter.Provider.ObjectName(adapter.TableName) + " DROP COLUMN Price");

            var notes = new Result();
            // The batch is a list of SQL texts. One of them must mention the missing Price column.
            var batch = WormModule.ModulesUpdateBatch(notes);
            Assert.Contains(batch, q => q.Contains("Price"));
            Assert.False(WormModule.AreModulesTablesUpToDate());

            // Installing again restores the column, which leaves the shared Part table usable for
            // the other Core2 tests.
            Assert.True(WormModule.InstallModules().Succeed);
            Assert.True(adapter.FieldExists("Price"));
            Assert.True(WormModule.AreModulesTablesUpToDate());
        }
    }
}
