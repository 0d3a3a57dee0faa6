/*
 * Runs the command-line start-up path against the installed business database. A profile named
 * Produkcja is written to the local settings file and selected as the data provider, and a user
 * logs on; after that, either the analytic data source is synced or a report's data set is read
 * with arguments. The constructor keeps any existing settings file and the current AppId. Dispose
 * restores both, drops the session, switches back to the fixture's provider, logs the master user
 * on again and restores the seat limit, so later tests in the Business collection find the state
 * they had.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Lorvirix.Manufacture.Business;
using Manufacture.Tests.Business;
using Manufacture.Tests.Worm;
using Worm;
using Worm.Authentication;
using Worm.Provider;
using Worm.Ui.Core;
using Worm.Ui.Core.Reports;
using Worm.Ui.Usability;
using Xunit;
using DataSet = Worm.Ui.Core.Reports.DataSet;

namespace Manufacture.Tests.Usability
{
    /// <summary>
    /// The command line (009 AppBase.ProcessArgs) on the installed database: the profile saved in the program's folder
    /// under App.Main's AppId, found after ProcessArgs extends it, the log-on, then the analytic sync or a report's data.
    /// </summary>
    [Collection("Business")]
    public class CommandLineTests : IDisposable
    {
        private readonly BusinessDatabase _db;
        /// <summary>
        /// Captured before the tests change them, so Dispose can put them back.
        /// </summary>
        private readonly int _maxSessions = Session.MaxSessions;
        private readonly string _settingsFile, _saved, _appId = Factory.AppId;

        public CommandLineTests(BusinessDatabase db)
        {
            _db = db;
            // The profile is stored under the program's AppId, so this assignment must come before
            // the settings file path is read.
            Factory.AppId = ManufactureModule.AppId;
            Directory.CreateDirectory(GlobalSettings.CommonApplicationDataFolder);
            _settingsFile = LocalSettings.SettingsFilePath;
            // Null means no file existed, and Dispose then deletes the one this test writes.
            _saved = File.Exists(_settingsFile) ? File.ReadAllText(_settingsFile) : null;
            var p = db.Provider.ConnectParams;
            var profile = new SettingItem { Name = "Produkcja", ProviderType = typeof(MySqlProvider), Server = p.Server, Database = p.Database, User = p.User };
            // SetPassword stores the password encrypted, in the form LocalSettings reads back.
            profile.SetPassword(p.Password);
            var settings = new LocalSettings();
            settings.Items.Add(profile);
            Assert.True(settings.Save());
        }

        public void Dispose()
        {
            if (_saved == null) File.Delete(_settingsFile);
            else File.WriteAllText(_settingsFile, _saved);
            Factory.AppId = _appId;
            Session.Drop();
            Factory.ChangeProvider(_db.Provider);
            Assert.True(new User().LogOn(LorvirixUser<User>.MasterLogin, "admin").Succeed);
            Session.MaxSessions = _maxSessions;
        }

        /// <summary>ProcessArgs' steps up to the data source (a new process: no licence check ran, no seat limit yet).</summary>
        private static Result ProcessArgs(string user, string password)
        {
            // Extends AppId as ProcessArgs does; the saved profile must still be found under the
            // extended id.
            Factory.AppId += " CommandLine";
            // Lifts the seat limit, because a new process has no limit set yet.
            Session.MaxSessions = int.MaxValue;
            var result = LineArgsHelper.SetDbProvider("Produkcja");
            Assert.True(result.Succeed, result.ToString());
            ManufactureModule.SetUserSchemaToLorvirix();
            // Null credentials become empty strings, and that is how the analytic test reaches the
            // integrated user.
            return new User().LogOn(user ?? "", password ?? "");
        }

        /// <summary>
        /// Dumps each row as name=value pairs, with columns in name order and values in invariant
        /// culture, then sorts the lines ordinally, so two databases compare equal whatever their
        /// column or row order.
        /// </summary>
        private static List<string> Rows(DbProvider provider, string table)
        {
            var rows = new List<string>();
            using (var connection = provider.GetConnection(null))
            using (var command = provider.CreateCommand(connection, "SELECT * FROM " + provider.ObjectName(table)))
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                    rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).OrderBy(reader.GetName)
                        .Select(i => reader.GetName(i) + "=" + Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture))));
            rows.Sort(StringComparer.Ordinal);
            return rows;
        }

        [Fact]
        public void AnalyticSync_AsTheIntegratedUser_LeavesTheSourcesTablesAndRowsOnEachRun()
        {
            var p = _db.Provider.ConnectParams;
            // The target is a separate database named after the test database plus _analytic,
            // dropped first if an earlier run left it.
            var analytic = new MySqlProvider(p.Server, TestDatabase.CreateProvider().ConnectParams.Database + "_analytic", p.User, p.Password);
            if (analytic.DatabaseExists())
                Assert.True(analytic.DropDatabase().Succeed);
            Assert.True(analytic.CreateDatabase().Succeed);
            // The integrated login is what the empty user name below logs on as.
            var integrated = new User { LoginName = User.IntegratedLoginName, Name = "Windows", IsIntegrated = true };
            Assert.True(integrated.Save().Succeed);
            var target = new DataSource { Name = "Analityka", ProviderType = typeof(MySqlProvider).FullName, Server = p.Server, Database = analytic.ConnectParams.Database, User = p.User, Password = p.Password };
            Assert.True(target.Save().Succeed);
            // Produkcja's data source points at the target, which SyncAnalyticDataSource copies
            // into.
            Assert.True(new DataSource { Name = "Produkcja", AnalyticSourceId = target.Id }.Save().Succeed);
            // After run 1 deletes this store, run 2 must no longer find it in the copy.
            var store = new global::Hydra.Enova.Store { Shortcut = BusinessDatabase.Code("S"), Name = "Usuwany" };
            Assert.True(store.Save().Succeed);
            // A real ERP database has columns and tables the program does not map.
            _db.Provider.ExecuteNonQuery("ALTER TABLE Towary ADD EAN VARCHAR(13) NULL");
            _db.Provider.ExecuteNonQuery("UPDATE Towary SET EAN = '5900001'");
            _db.Provider.ExecuteNonQuery("CREATE TABLE Cennik (Kod VARCHAR(20) NOT NULL, Cena DECIMAL(12,2) NULL)");
            _db.Provider.ExecuteNonQuery("INSERT INTO Cennik VALUES ('A', 1.5)");

            var logOn = ProcessArgs(null, null);

            Assert.True(logOn.Succeed, logOn.ToString());
            Assert.Equal(integrated.Id, ((IDbObject)Session.LoggedUser).Id);
            // Each run must leave every source table, including the unmapped EAN column and the
            // Cennik table, equal row for row in the target.
            for (var run = 1; run <= 2; run++)
            {
                var synced = DataSource.Get("Produkcja").SyncAnalyticDataSource();
                Assert.True(synced.Succeed, synced.ToString());
                foreach (var table in Factory.Provider.GetTables().ToList())
                    Assert.True(Rows(Factory.Provider, table).SequenceEqual(Rows(analytic, table)), table);
                // The next run must lose it too: the rows are replaced, not appended.
                if (run == 1)
                    Assert.True(store.Delete().Succeed);
            }
            // Removes the unmapped column and table so other tests in the collection see the
            // schema they expect.
            _db.Provider.ExecuteNonQuery("ALTER TABLE Towary DROP COLUMN EAN; DROP TABLE Cennik");
        }

        [Fact]
        public void ReportDataSets_AreReadWithTheArgumentsAfterALogOnByUserAndPassword()
        {
            var prefix = BusinessDatabase.Code("CL");
            var unit = DbObject<global::Hydra.Core.UnitOfMeasure>.Get(u => u.Shortcut == "szt") ?? new global::Hydra.Core.UnitOfMeasure { Shortcut = "szt" };
            foreach (var code in new[] { prefix + "a", prefix + "b", BusinessDatabase.Code("X") })
                Assert.True(new global::Hydra.Enova.Article { Shortcut = code, Name = "Towar", UnitOfMeasure = unit }.Save().Succeed);
            // The data set's only filter is bound to Kod; the argument set below under the
            // lowercase key kod still reaches @Kod.
            var dataSet = new DataSet { Name = "Towary " + prefix, Query = "SELECT Kod FROM Towary WHERE Kod LIKE @Kod" };
            dataSet.ReportFilters.Add(new UiFilter { Binding = "Kod", Expression = "Parameter", FieldType = "String" });
            Assert.True(dataSet.Save().Succeed);
            var container = new UiContainer { Name = "Raport " + prefix, ContainerType = UiContainerType.PrintReport };
            container.Items.Add(new UiPrintReport { Name = "Wydruk", LayoutData = "<XtraReportsLayout/>", DataSetsNames = { dataSet.Name } });
            Assert.True(UserView.Save(container, "Article", null, new Result()).Succeed);

            // A wrong password fails the log-on, and the same steps then succeed with the right
            // one.
            Assert.True(ProcessArgs("admin", "zle").Fail);
            var logOn = ProcessArgs("admin", "admin");

            Assert.True(logOn.Succeed, logOn.ToString());
            // GenerateReport: the report of /r, its data sets with the -a pairs, then their rows.
            var report = UserView.Where(v => v.ViewName == container.Name).Load().Where(v => v.Container?.IsReport == true)
                .SelectMany(v => v.Container.AllElements.OfType<UiBasePrintReport>()).First(r => !string.IsNullOrEmpty(r.LayoutData));
            var set = Assert.Single(DataSet.GetDataSets(report, container.Name));
            // The pattern prefix% matches only the two codes built from prefix, so the X code is
            // left out.
            set.SetArguments(new Dictionary<string, string> { ["kod"] = prefix + "%" });
            var result = new Result();
            var rows = set.GetTable(result).Rows.Cast<DataRow>().Select(r => (string)r["Kod"]).OrderBy(k => k);
            Assert.True(result.Succeed, result.ToString());
            Assert.Equal(new[] { prefix + "a", prefix + "b" }, rows);
        }
    }
}
