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
    public class BusinessDatabase : IDisposable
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

            // App.Main (003 App.cs:48)
            TestDatabase.ClearModules();
            UserBase<User>.UseSimpleHashing = true;
            WormModule.RegisterModules(new WormUiModule(new[] { "Worm.Ui.Usability", "Lorvirix.Manufacture", "Lorvirix.Manufacture32" },
                    new[] { typeof(MsSqlProvider), typeof(PervasiveProvider), typeof(MySqlProvider) }, new[] { typeof(MsSqlProvider) }),
                new ManufactureModule(2012), new PropertyPermissionModule(), new LocationModule(), new PluginModule(null),
                new Lorvirix.Manufacture.Schedule.ScheduleModule());
            Factory.ChangeProvider(Provider);

            CreateErpTables(Provider);
            // An ERP database has its main store, which the install makes the default one.
            Assert.True(new global::Hydra.Enova.Store { Shortcut = "MAG", Name = "Magazyn główny" }.Save().Succeed);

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

        /// <summary>The ERP database the program is joined to: every table Hydra maps, in the provider's database.</summary>
        public static void CreateErpTables(MySqlProvider provider)
        {
            foreach (var type in typeof(global::Hydra.Enova.Company).Assembly.GetTypes()
                         .Where(t => !t.IsAbstract && !t.ContainsGenericParameters && typeof(DbObject).IsAssignableFrom(t)))
            {
                var adapter = Factory.GetTableAdapter(type);
                if (adapter.CustomQuery != null) continue;
                adapter.Provider = provider;
                adapter.TableSchema = "";
                adapter.Cache.Clear();
                Assert.True(adapter.CreateTable().Succeed, adapter.TableName);
            }
        }

        private static int _seq;

        /// <summary>A new unique code.</summary>
        public static string Code(string prefix) => prefix + System.Threading.Interlocked.Increment(ref _seq) + "_" + Environment.TickCount % 100000;

        /// <summary>An item of the type over a new ERP article, saved as ManufactureControl.CreateItem does.</summary>
        public static Item NewItem(ItemType type = ItemType.Purchase)
        {
            var unit = DbObject<global::Hydra.Core.UnitOfMeasure>.Get(u => u.Shortcut == "szt") ?? new global::Hydra.Core.UnitOfMeasure { Shortcut = "szt" };
            if (unit.IsNew) Assert.True(unit.Save().Succeed);
            var article = new global::Hydra.Enova.Article { Shortcut = Code("A"), Name = "Towar", UnitOfMeasure = unit };
            Assert.True(article.Save().Succeed);
            var item = new Item { Article = article, Type = type };
            var saved = item.Save();
            Assert.True(saved.Succeed, saved.ToString());
            return item;
        }

        /// <summary>A saved base BOM of the product with its output line and the input lines.</summary>
        public static BOM NewBom(Item product, decimal batchSize, params (Item item, decimal qty)[] inputs)
        {
            var bom = new BOM { Type = BOMType.BaseBOM, BatchSize = batchSize, Item = product };
            var saved = bom.Save();
            Assert.True(saved.Succeed, saved.ToString());
            foreach (var (item, qty) in inputs)
                bom.AddLine(item, qty);
            bom.Reload(true);
            return bom;
        }

        /// <summary>A work-order type with its receipt and issue documents and stores, numbered "&lt;code&gt;/&lt;number&gt;".</summary>
        public static WorkOrderType NewWorkOrderType()
        {
            var store = new global::Hydra.Enova.Store { Shortcut = Code("M"), Name = "Magazyn" };
            var pw = new global::Hydra.Enova.DocumentDef { Shortcut = Code("PW"), Direction = 1 };
            var rw = new global::Hydra.Enova.DocumentDef { Shortcut = Code("RW"), Direction = -1 };
            Assert.True(store.Save().Succeed && pw.Save().Succeed && rw.Save().Succeed);
            var code = Code("ZP");
            var type = new WorkOrderType { WorkOrderName = code, Template = code + "/{SeriesNr}", InputDocumentDef = pw, InputStore = store, OutputDocumentDef = rw, OutputStore = store };
            var saved = type.Save();
            Assert.True(saved.Succeed, saved.ToString());
            return type;
        }

        /// <summary>A plan line of the product (ProductList "AddProductToManufacture": Product.AddToManufacture).</summary>
        public static Lorvirix.Manufacture.Business.Manufacture NewPlanLine(Item item, decimal qty)
        {
            var product = Lorvirix.Manufacture.Business.Product.Get(item.Id);
            product.PlanQty = qty;
            var added = product.AddToManufacture();
            Assert.True(added.Succeed, added.ToString());
            return Lorvirix.Manufacture.Business.Manufacture.Get((int)added.Data);
        }

        /// <summary>Ends the program's run at the end of the collection (session, notifications, demo session limit), so later tests start clean.</summary>
        public void Dispose()
        {
            Factory.Terminate();
            global::Worm.Notification.Notifier.IsEnabled = false;
            Session.MaxSessions = int.MaxValue;
        }
    }

    [CollectionDefinition("Business", DisableParallelization = true)]
    public class BusinessCollection : ICollectionFixture<BusinessDatabase> { }
}
