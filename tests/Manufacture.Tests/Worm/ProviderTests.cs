/*
 * Checks against the test MariaDB that a provider aimed at a database that does not exist yet can
 * create it, reach it and drop it.
 */
using System;
using Worm.Provider;
using Xunit;

namespace Manufacture.Tests.Worm
{
    public class ProviderTests
    {
        [Fact]
        public void MissingDatabase_IsCreatedAndReachable()
        {
            var main = TestDatabase.CreateProvider();
            // A GUID-based suffix gives each run its own database name, so earlier runs cannot
            // affect it.
            var provider = new MySqlProvider(main.ConnectParams.Server, "worm_created_" + Guid.NewGuid().ToString("N").Substring(0, 8),
                main.ConnectParams.User, main.ConnectParams.Password);
            Assert.False(provider.DatabaseExists());
            Assert.True(provider.CheckConnection().Fail);

            Assert.True(provider.CreateDatabase().Succeed);
            try
            {
                Assert.True(provider.DatabaseExists());
                Assert.True(provider.CheckConnection().Succeed);
                Assert.Contains(provider.ConnectParams.Database, provider.GetDatabases());
            }
            finally
            {
                // Dropping in finally removes the database even when an assertion fails.
                Assert.True(provider.DropDatabase().Succeed);
            }
        }
    }
}
