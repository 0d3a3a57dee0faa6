using System;
using System.Collections.Generic;
using Worm;
using Worm.Provider;

namespace Manufacture.Tests.Worm
{
    /// <summary>The MariaDB of the tests (WORM_TEST_* settings, localhost defaults) and a fresh table per mapped type.</summary>
    public static class TestDatabase
    {
        private static string Env(string name, string dflt) => Environment.GetEnvironmentVariable(name) ?? dflt;

        public static MySqlProvider CreateProvider() => new MySqlProvider(
            Env("WORM_TEST_SERVER", "localhost"), Env("WORM_TEST_DATABASE", "manufacture_test"),
            Env("WORM_TEST_USER", "worm"), Env("WORM_TEST_PASSWORD", "worm"));

        /// <summary>Unregisters the modules and adapters an earlier fixture registered (the framework keeps them for the process).</summary>
        public static void ClearModules()
        {
            ((List<WormModule>)WormModule.Modules).Clear();
            Factory.RegisteredAdapters.Clear();
        }

        /// <summary>Points T at the test database under the schema, dropping any table left by an earlier run.</summary>
        public static TableAdapter<T> Fresh<T>(string schema, MySqlProvider provider = null) where T : DbObject<T>, new()
        {
            var adapter = DbObject<T>.Adapter;
            adapter.Provider = provider ?? CreateProvider();
            adapter.TableSchema = schema;
            if (adapter.TableExists())
                adapter.Provider.DropTable(adapter.TableName);
            return adapter;
        }
    }
}
