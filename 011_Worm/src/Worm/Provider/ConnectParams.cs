using System.Data.Common;

namespace Worm.Provider {
	/// <summary>Where a provider connects: server, database, user, password and extra options, and the connection string built from them.</summary>
	public abstract class ConnectParams {
		private string _server, _database, _user, _password;

		protected ConnectParams() { }

		protected ConnectParams(ConnectParams other)
			: this(other?.Server, other?.Database, other?.User, other?.Password, other?.Options) { }

		protected ConnectParams(string server, string database)
			: this(server, database, null, null, null) { }

		protected ConnectParams(string server, string database, string user, string password, string options) {
			_server = server;
			_database = database;
			_user = user;
			_password = password;
			Options = options;
		}

		/// <summary>The built string, kept until a part changes.</summary>
		protected string CachedConnectionString { get; set; }

		public string Server { get => _server; set { _server = value; CachedConnectionString = null; } }
		public string Database { get => _database; set { _database = value; CachedConnectionString = null; } }
		public string User { get => _user; set { _user = value; CachedConnectionString = null; } }
		public string Password { get => _password; set { _password = value; CachedConnectionString = null; } }

		/// <summary>Extra "key=value;" pairs a provider adds to its connection string.</summary>
		public string Options { get; set; }

		public virtual bool IsValid => !string.IsNullOrEmpty(Server) && !string.IsNullOrEmpty(Database) && !string.IsNullOrEmpty(User);

		public abstract string ConnectionString { get; set; }
		public abstract DbProvider CreateProvider();
		public abstract DbConnection CreateConnection();

		public override string ToString() => Server + "\\" + Database;
	}
}
