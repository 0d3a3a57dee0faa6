using System;
using System.Linq;
using Lorvirix.Manufacture.Business;
using Lorvirix.Manufacture.Location;
using Manufacture.Tests.Worm;
using Worm;
using Worm.Authentication;
using Worm.Provider;
using Worm.Ui.Core;
using Xunit;
using Product = Worm.Ui.Core.Product.Product;
using ProductSetup = Worm.Ui.Core.Product.ProductSetup;

namespace Manufacture.Tests.Business
{
    /// <summary>
    /// A new MariaDB database (WORM_TEST_DATABASE + "_business") joined as the program joins it: the modules App.Main
    /// registers (those built here), the ERP's tables (Hydra), login of the default user "admin", the licence check
    /// (refused: demo version), InstallModules and InitModules. Shared by the "Business" collection.
    /// </summary>
    public class BusinessDatabase
    {
        public MySqlProvider Provider { get; }
        public Result LicenceResult { get; }
        public Result InstallResult { get; }
        public Result InitResult { get; }

        public BusinessDatabase()
        {
            var test = TestDatabase.CreateProvider();
            Provider = new MySqlProvider(test.ConnectParams.Server, test.ConnectParams.Database + "_business",
                test.ConnectParams.User, test.ConnectParams.Password);
            if (Provider.DatabaseExists())
                Provider.DropDatabase();
            Assert.True(Provider.CreateDatabase().Succeed);

            // App.Main (003 App.cs:48); ScheduleModule (007, WPF) is not referenced here.
            UserBase<User>.UseSimpleHashing = true;
            WormModule.RegisterModules(new WormUiModule(new[] { "Worm.Ui.Usability", "Lorvirix.Manufacture", "Lorvirix.Manufacture32" },
                    new[] { typeof(MsSqlProvider), typeof(PervasiveProvider), typeof(MySqlProvider) }, new[] { typeof(MsSqlProvider) }),
                new ManufactureModule(2012), new PropertyPermissionModule(), new LocationModule(), new PluginModule(null));
            Factory.ChangeProvider(Provider);

            // The ERP database the program is joined to: every table Hydra maps.
            foreach (var type in typeof(global::Hydra.Enova.Company).Assembly.GetTypes()
                         .Where(t => !t.IsAbstract && !t.ContainsGenericParameters && typeof(DbObject).IsAssignableFrom(t)))
            {
                var adapter = Factory.GetTableAdapter(type);
                if (adapter.CustomQuery != null) continue;
                adapter.Provider = Provider;
                adapter.Cache.Clear();
                Assert.True(adapter.CreateTable().Succeed, adapter.TableName);
            }

            // AppBase.InitDatabase (009 AppBase.cs:504): schemas, authentication tables, default user, login, product.
            ManufactureModule.SetUserSchemaToLorvirix();
            foreach (var adapter in new AuthenticationModule(true).RegisteredAdapters.Prepend(DbObject<User>.Adapter))
            {
                adapter.Provider = Provider;
                Assert.True(adapter.CreateTable().Succeed, adapter.TableName);
            }
            var result = new Result();
            LorvirixUser<User>.GetOrCreateMasterUser(result);
            Assert.True(result.Succeed, result.ToString());
            Assert.True(new User().LogOn(LorvirixUser<User>.MasterLogin, "admin").Succeed);
            foreach (var adapter in new TableAdapter[] { Product.Adapter, ProductSetup.Adapter })
            {
                adapter.Provider = Provider;
                Assert.True(adapter.CreateTable().Succeed);
            }
            var product = Product.GetOrCreate(System.Reflection.Assembly.GetEntryAssembly());
            product.Version = new Version(product.AssemblyVersion.Major, product.AssemblyVersion.Minor, product.AssemblyVersion.Build);
            Assert.True(product.Save().Succeed);

            // The licence check at login (003 AppHelper.CheckLicence), then the install and the modules' start.
            ManufactureModule.ForeignId = ManufactureModule.CompanyVatReg = ManufactureModule.CompanyName = null;
            LicenceResult = ManufactureModule.CheckLicence("systemu Lorvirix Produkcja", true);
            UserView.ClearCache();
            NavigationItem.ClearCache();
            InstallResult = WormModule.InstallModules();
            InitResult = WormModule.InitModules();
        }
    }

    [CollectionDefinition("Business", DisableParallelization = true)]
    public class BusinessCollection : ICollectionFixture<BusinessDatabase> { }
}
