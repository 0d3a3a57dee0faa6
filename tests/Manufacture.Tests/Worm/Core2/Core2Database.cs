/*
 * Declares the tables the Core2 tests use: a user, a revisable part with features, and a part that
 * needs a permission. PartsModule registers them together with the framework's setting and feature
 * tables. Core2Database is the xUnit collection fixture, built once for the "Core2" collection. It
 * resets the framework's global state, registers the framework modules and PartsModule, and moves
 * every module adapter onto one schema after dropping any existing table there. Finally it
 * installs the modules. Every test class in the collection gets this same instance, so they share
 * one database and run one after another.
 */
using System.Collections.Generic;
using System.Linq;
using Worm;
using Worm.Authentication;
using Worm.Features;
using Worm.Notification;
using Worm.Revisions;
using Worm.Settings;
using Xunit;

namespace Manufacture.Tests.Worm.Core2
{
    [DbTable("TestUser")]
    public class TestUser : UserBase<TestUser> { }

    [DbTable("Part")]
    public class Part : DbObject<Part>, IRevisable, IFeaturable
    {
        /// <summary>
        /// The FeatureSet is created on first access and reused after that.
        /// </summary>
        private FeatureSet _features;

        [DbField(50)]
        public string Code { get; set; }

        [DbField]
        public decimal Price { get; set; }

        /// <summary>
        /// Each read of Revisions calls Revision.Load again, so callers see revisions written since
        /// the last read.
        /// </summary>
        public DbSet<Revision> Revisions => Revision.Load(this);
        public FeatureSet Features => _features ?? (_features = new FeatureSet(this));
    }

    [DbTable("Secured")]
    [Permission(1500)]
    public class SecuredPart : AuthorizedObject<SecuredPart>
    {
        [DbField(50)]
        public string Code { get; set; }
    }

    /// <summary>The test program's own module: its tables and a flag set by Init.</summary>
    public class PartsModule : WormModule
    {
        /// <summary>
        /// This is static so ModuleTests can compare it before and after InitModules. It is
        /// incremented once per Init call.
        /// </summary>
        public static int InitCount;

        public override IEnumerable<TableAdapter> RegisteredAdapters
        {
            get
            {
                yield return DbObject<TestUser>.Adapter;
                yield return DbObject<Part>.Adapter;
                yield return DbObject<SecuredPart>.Adapter;
                yield return DbObject<Setting>.Adapter;
                yield return DbObject<FeatureDef>.Adapter;
                yield return DbObject<Feature>.Adapter;
            }
        }

        protected override Result Init()
        {
            InitCount++;
            return new Result();
        }
    }

    /// <summary>
    /// Registers the framework modules and the test module, points their tables at a schema of the
    /// test MariaDB with none of them present, and installs them there (the install's result is kept).
    /// </summary>
    public class Core2Database
    {
        public const string Schema = "Core2";
        public Result InstallResult { get; }

        public Core2Database()
        {
            // The module registry is cleared first, so the registration below fixes which modules
            // the fixture installs.
            TestDatabase.ClearModules();
            WormModule.RegisterModules(new AuthenticationModule(true), new NotificationModule(), new RevisionModule(),
                new PropertyPermissionModule(), new PartsModule());
            var provider = TestDatabase.CreateProvider();
            Factory.Provider = provider;
            // These lines reset static framework state that other test classes may have set:
            // default schema, session, product id and notifier.
            Factory.DefaultSchema = null;
            Session.Drop();
            Session.ProductId = 0;
            Notifier.Stop();
            // The adapters are copied with ToList before their provider and schema are changed.
            // Any existing table is dropped, so the install always starts from a schema with none
            // of the module tables.
            foreach (var adapter in WormModule.RegisteredModulesAdapters.ToList())
            {
                adapter.Provider = provider;
                adapter.TableSchema = Schema;
                if (adapter.TableExists())
                    provider.DropTable(adapter.TableName);
            }
            // Install errors are stored rather than thrown, so ModuleTests can assert on them and
            // print their text.
            InstallResult = WormModule.InstallModules();
        }
    }

    /// <summary>
    /// Every test class marked [Collection("Core2")] receives the one Core2Database instance, and
    /// xUnit does not run those classes in parallel.
    /// </summary>
    [CollectionDefinition("Core2")]
    public class Core2Collection : ICollectionFixture<Core2Database> { }
}
