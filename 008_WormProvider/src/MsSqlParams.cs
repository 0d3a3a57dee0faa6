/*
 * Holds SQL Server connection values and builds from them a SqlClient connection string, which is
 * cached after the first build. Connections and MsSqlProvider are made from these values.
 * Assigning a connection string splits it back into server, database, user and password.
 */
using System.Data.Common;
using Microsoft.Data.SqlClient;

namespace Worm.Provider
{
    public class MsSqlParams : ConnectParams
    {
        public MsSqlParams() { }
        public MsSqlParams(ConnectParams connectParams) : base(connectParams) { }

        public MsSqlParams(string server, string database, string user, string password)
            : base(server, database, user, password, null) { }

        /// <summary>Without a user the connection uses Windows authentication.</summary>
        public override bool IsValid => !string.IsNullOrEmpty(Server) && !string.IsNullOrEmpty(Database);

        public override sealed string ConnectionString
        {
            get
            {
                if (string.IsNullOrEmpty(CachedConnectionString))
                {
                    // Options seeds the builder, so its extra keywords are kept, while the server,
                    // certificate trust, database and credentials set below override any of the
                    // same keys.
                    var bld = new SqlConnectionStringBuilder(Options ?? "")
                    {
                        DataSource = Server ?? "",
                        TrustServerCertificate = true
                    };
                    if (!string.IsNullOrEmpty(Database))
                        bld.InitialCatalog = Database;
                    // Without a user the string gets Windows authentication and no user id or
                    // password; a user without a password gets an empty one.
                    if (string.IsNullOrEmpty(User))
                        bld.IntegratedSecurity = true;
                    else
                    {
                        bld.UserID = User;
                        bld.Password = Password ?? "";
                    }
                    // Later reads return this cached string without building it again.
                    CachedConnectionString = bld.ConnectionString;
                }
                return CachedConnectionString;
            }
            set
            {
                var bld = new SqlConnectionStringBuilder(value);
                Server = bld.DataSource;
                Database = bld.InitialCatalog;
                User = bld.UserID;
                Password = bld.Password;
            }
        }

        public override DbProvider CreateProvider()
        {
            return new MsSqlProvider(this);
        }

        public override DbConnection CreateConnection()
        {
            return new SqlConnection(ConnectionString);
        }
    }
}
