using System;
using System.Linq;
using Lorvirix.Manufacture.Business;
using Manufacture.Tests.Worm;
using Worm;
using Worm.Authentication;
using Worm.Provider;
using Worm.Ui.Core;
using Xunit;

namespace Manufacture.Tests.Templates
{
    /// <summary>
    /// A new MariaDB database installed as the program does it (the authentication tables, then the modules App.Main
    /// registers that build here, installed and started), with the program's templates (Templates/*.xml) among the template resources.
    /// </summary>
    public class DefaultTemplatesDatabase : IDisposable
    {
        public Result InstallResult { get; }

        public DefaultTemplatesDatabase()
        {
            var test = TestDatabase.CreateProvider();
            var provider = new MySqlProvider(test.ConnectParams.Server, test.ConnectParams.Database + "_templates",
                test.ConnectParams.User, test.ConnectParams.Password);
            if (provider.DatabaseExists())
                provider.DropDatabase();
            Assert.True(provider.CreateDatabase().Succeed);

            var assembly = typeof(DefaultTemplatesDatabase).Assembly;
            if (TemplateModule.AssemblyResources.All(r => r.Assembly != assembly))
                TemplateModule.AssemblyResources.Add(_resources = new AssemblyResources(assembly));
            TestDatabase.ClearModules();
            WormModule.RegisterModules(new WormUiModule(new string[0], Type.EmptyTypes, Type.EmptyTypes),
                new ManufactureModule(), new PropertyPermissionModule(), new Lorvirix.Manufacture.Location.LocationModule(),
                new Lorvirix.Manufacture.Schedule.ScheduleModule());
            Factory.ChangeProvider(provider);
            Business.BusinessDatabase.CreateErpTables(provider);
            // An ERP database has its main store, which the install makes the default one.
            Assert.True(new global::Hydra.Enova.Store { Shortcut = "MAG", Name = "Magazyn główny" }.Save().Succeed);
            ManufactureModule.SetUserSchemaToLorvirix();
            foreach (var adapter in new AuthenticationModule(true).RegisteredAdapters.Prepend(DbObject<User>.Adapter))
            {
                adapter.Provider = provider;
                Assert.True(adapter.CreateTable().Succeed, adapter.TableName);
            }
            UserView.ClearCache();
            NavigationItem.ClearCache();
            // AppBase.Init starts the modules after the install (ManufactureModule.Init keeps a work order's lines current).
            InstallResult = WormModule.InstallModules().Append(WormModule.InitModules());
        }

        private readonly AssemblyResources _resources;

        public void Dispose() => TemplateModule.AssemblyResources.Remove(_resources);
    }

    [CollectionDefinition("Default templates", DisableParallelization = true)]
    public class DefaultTemplatesCollection : ICollectionFixture<DefaultTemplatesDatabase> { }
}
