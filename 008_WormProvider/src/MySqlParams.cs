/*
 * Builds the MySqlConnector connection string from the shared connection properties and creates
 * the MySQL provider and connections from them. The getter assembles the string once and caches
 * it. The setter goes the other way, parsing a string back into the properties.
 */
using System.Data.Common;
using MySqlConnector;

namespace Worm.Provider
{
    public class MySqlParams : ConnectParams
    {
        public MySqlParams() { }
        public MySqlParams(ConnectParams connectParams) : base(connectParams) { }

        public MySqlParams(string server, string database, string user, string password)
            : base(server, database, user, password, null) { }

        public override sealed string ConnectionString
        {
            get
            {
                // An empty cache triggers a rebuild; otherwise the stored string is returned
                // unchanged.
                if (string.IsNullOrEmpty(CachedConnectionString))
                {
                    // Options is parsed first, so any extra keys it holds are kept. Server, UserID
                    // and Password from the properties then overwrite any values Options named for
                    // them. Null properties become empty strings.
                    var bld = new MySqlConnectionStringBuilder(Options ?? "")
                    {
                        Server = Server ?? "",
                        UserID = User ?? "",
                        Password = Password ?? "",
                        UseXaTransactions = false // a scope's one connection (DbProvider.GetConnection) keeps a local transaction
                    };
                    // The database is set only when one is given, so a blank Database leaves
                    // whatever Options named.
                    if (!string.IsNullOrEmpty(Database))
                        bld.Database = Database;
                    CachedConnectionString = bld.ConnectionString;
                }
                return CachedConnectionString;
            }
            set
            {
                // Only these four keys are copied out of the given string; any other keys in it
                // are not kept here.
                var bld = new MySqlConnectionStringBuilder(value);
                Server = bld.Server;
                Database = bld.Database;
                User = bld.UserID;
                Password = bld.Password;
            }
        }

        public override DbProvider CreateProvider()
        {
            return new MySqlProvider(this);
        }

        public override DbConnection CreateConnection()
        {
            return new MySqlConnection(ConnectionString);
        }
    }
}
