/*
 * Holds connection settings for a Pervasive PSQL database and turns them into a connection string,
 * a provider and a connection. The connection string getter builds the string from Server,
 * Database and optional credentials, then caches it. The setter parses a string back into those
 * same fields. CreateConnection uses that string, and CreateProvider passes these settings to the
 * provider.
 */
using System.Data.Common;
using Pervasive.Data.SqlClient;

namespace Worm.Provider
{
    public class PervasiveParams : ConnectParams
    {
        public PervasiveParams() { }
        public PervasiveParams(ConnectParams connectParams) : base(connectParams) { }

        public PervasiveParams(string server, string database)
            : base(server, database) { }

        public PervasiveParams(string server, string database, string user, string password)
            : base(server, database, user, password, null) { }

        public PervasiveParams(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override bool IsValid
        {
            get
            {
                // Credentials are not required here; only host and database must be non-empty.
                return !string.IsNullOrEmpty(Server) && !string.IsNullOrEmpty(Database);
            }
        }
        public override sealed string ConnectionString
        {
            get
            {
                // The string is built once and then reused for as long as the cached value stays
                // non-empty.
                if (string.IsNullOrEmpty(CachedConnectionString))
                {
                    PsqlConnectionStringBuilder bld = new PsqlConnectionStringBuilder()
                    {
                        Host = Server,
                        DatabaseName = Database
                    };
                    // Without a user, the password is left out as well, so the string carries no
                    // credentials.
                    if (!string.IsNullOrEmpty(User))
                    {
                        bld.UserID = User;
                        bld.Password = Password;
                    }
                    CachedConnectionString = bld.ConnectionString;
                }
                return CachedConnectionString;
            }
            set
            {
                // The builder splits the string into host, database and credentials, and these
                // parts go into the four properties.
                PsqlConnectionStringBuilder bld = new PsqlConnectionStringBuilder(value);
                Server = bld.Host;
                Database = bld.DatabaseName;
                User = bld.UserID;
                Password = bld.Password;
            }
        }

        public override DbProvider CreateProvider()
        {
            return new PervasiveProvider(this);
        }

        public override DbConnection CreateConnection()
        {
            return new PsqlConnection(ConnectionString);
        }

    }
}
