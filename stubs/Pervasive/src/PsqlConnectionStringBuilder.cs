// Stand-in for Pervasive.Data.SqlClient (not served; no Pervasive server here): connection string keys.
using System.Data.Common;

namespace Pervasive.Data.SqlClient {
	public sealed class PsqlConnectionStringBuilder : DbConnectionStringBuilder {
		public PsqlConnectionStringBuilder() { }

		public PsqlConnectionStringBuilder(string connectionString) {
			ConnectionString = connectionString;
		}

		private string Get(string key) => TryGetValue(key, out object value) ? (string)value : null;

		public string Host { get => Get("Host"); set => this["Host"] = value; }
		public string DatabaseName { get => Get("Database Name"); set => this["Database Name"] = value; }
		public string UserID { get => Get("User ID"); set => this["User ID"] = value; }
		public string Password { get => Get("Password"); set => this["Password"] = value; }
	}
}
