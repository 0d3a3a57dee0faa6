/*
 * Checks connection profiles written to the local settings file. The password is stored encrypted,
 * SetDbProvider switches Factory.Provider to the profile chosen by name, a database without the
 * program's tables reports no product version, and an unknown name fails. The constructor keeps
 * any existing settings text and the current provider, and Dispose writes the file back or deletes
 * it and restores the provider. Profile fills server, database and user from WORM_TEST_*
 * environment variables, with local defaults when they are unset.
 */
using System;
using System.IO;
using System.Reflection;
using ClientCenter;
using Manufacture.Tests.Business;
using Manufacture.Tests.Worm;
using Worm;
using Worm.Provider;
using Worm.Ui.Usability;
using Xunit;
using Product = Worm.Ui.Core.Product.Product;

namespace Manufacture.Tests.Usability
{
    /// <summary>Connection profiles in the settings file, as the connection window saves them and /f reads them.</summary>
    [Collection("Core2")]
    public class ConnectionProfileTests : IDisposable
    {
        /// <summary>
        /// Falls back to dflt only when the variable is unset.
        /// </summary>
        private static string Env(string name, string dflt) => Environment.GetEnvironmentVariable(name) ?? dflt;
        private readonly string _saved;
        private readonly DbProvider _provider = Factory.Provider;

        public ConnectionProfileTests()
        {
            // Creates the settings folder first, so Save has somewhere to write.
            Directory.CreateDirectory(Path.GetDirectoryName(LocalSettings.SettingsFilePath));
            _saved = File.Exists(LocalSettings.SettingsFilePath) ? File.ReadAllText(LocalSettings.SettingsFilePath) : null;
        }

        public void Dispose()
        {
            if (_saved == null) File.Delete(LocalSettings.SettingsFilePath);
            else File.WriteAllText(LocalSettings.SettingsFilePath, _saved);
            Factory.ChangeProvider(_provider);
        }

        /// <summary>
        /// Profiles built here share the same server, database and user; only the name and password
        /// differ between calls.
        /// </summary>
        private static SettingItem Profile(string name, string password)
        {
            var item = new SettingItem
            {
                Name = name, ProviderType = typeof(MySqlProvider), Server = Env("WORM_TEST_SERVER", "localhost"),
                Database = Env("WORM_TEST_DATABASE", "manufacture_test"), User = Env("WORM_TEST_USER", "worm")
            };
            item.SetPassword(password);
            return item;
        }

        private static void SaveProfiles(params SettingItem[] items)
        {
            var settings = new LocalSettings();
            foreach (var item in items) settings.Items.Add(item);
            Assert.True(settings.Save());
        }

        [Fact]
        public void Profile_SavedAndLoaded_KeepsItsPasswordEncrypted()
        {
            SaveProfiles(Profile("Produkcja", "tajne-haslo"));

            // The plain password appears neither in the file nor in Password, while GetPassword
            // and Crypter.Decrypt with true both recover it.
            Assert.DoesNotContain("tajne-haslo", File.ReadAllText(LocalSettings.SettingsFilePath));
            var loaded = Assert.Single(LocalSettings.Load().Items);
            Assert.Equal("Produkcja", loaded.Name);
            Assert.Equal(typeof(MySqlProvider), loaded.ProviderType);
            Assert.NotEqual("tajne-haslo", loaded.Password);
            Assert.Equal("tajne-haslo", loaded.GetPassword());
            Assert.Equal("tajne-haslo", Crypter.Decrypt(loaded.Password, true));
        }

        [Fact]
        public void SetDbProvider_FromAMySqlProfile_ReachesMariaDb()
        {
            // Two profiles are saved, so the lookup must pick by name; the other profile's wrong
            // password does not matter.
            SaveProfiles(Profile("Produkcja", Env("WORM_TEST_PASSWORD", "worm")), Profile("Inna", "zle"));

            var result = LineArgsHelper.SetDbProvider("Produkcja");

            Assert.True(result.Succeed, result.ToString());
            var provider = Assert.IsType<MySqlProvider>(Factory.Provider);
            Assert.True(provider.CheckConnection().Succeed);
        }

        [Fact]
        public void ConnectionTest_OnAnErpDatabaseWithoutTheProgramsTables_KnowsNoProductVersion()
        {
            var profile = Profile("Nowa", Env("WORM_TEST_PASSWORD", "worm"));
            // A separate database, recreated empty on each run and then given only the ERP tables.
            profile.Database += "_profile";
            var erp = new MySqlProvider(profile.Server, profile.Database, profile.User, profile.GetPassword());
            if (erp.DatabaseExists()) erp.DropDatabase();
            Assert.True(erp.CreateDatabase().Succeed);
            BusinessDatabase.CreateErpTables(erp);
            SaveProfiles(profile);
            // No module registers Product: it reads Factory.Provider (an earlier fixture pointed it at its database).
            Product.Adapter.Provider = null;

            // UiDatabaseConnectionWindow.TestConnect: the profile's provider and connection, then the product's version.
            Assert.True(LineArgsHelper.SetDbProvider("Nowa").Succeed);
            var version = Product.CheckVersion(Assembly.GetEntryAssembly());

            // Without the program's tables no version is stored, so the application or database
            // version counts as unknown.
            Assert.Null(version.DbVersion);
            Assert.True(version.IsAppOrDbUnknown);
        }

        [Fact]
        public void SetDbProvider_RefusesAnUnknownFirm()
        {
            SaveProfiles(Profile("Produkcja", "x"), Profile("Inna", "y"));

            var result = LineArgsHelper.SetDbProvider("Nieznana");

            Assert.True(result.Fail);
            // The failure text names the missing profile.
            Assert.Contains("brak firmy 'Nieznana'", result.ToString());
        }
    }
}
