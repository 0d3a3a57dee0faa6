// Stand-in for Pervasive.Data.SqlClient (not served; no Pervasive server here): a connection; opening it reports that no server is here.
using System.Data;
using System.Data.Common;

namespace Pervasive.Data.SqlClient {
	public sealed class PsqlConnection : DbConnection {
		public PsqlConnection(string connectionString) {
			ConnectionString = connectionString;
		}

		public override string ConnectionString { get; set; }
		public override string Database => new PsqlConnectionStringBuilder(ConnectionString).DatabaseName;
		public override string DataSource => new PsqlConnectionStringBuilder(ConnectionString).Host;
		public override string ServerVersion => throw PsqlException.NoServer();
		/// <summary>
		/// State is always Closed in this stub, since Open throws; the real provider reports the
		/// connection's live state.
		/// </summary>
		public override ConnectionState State => ConnectionState.Closed;

		public override void Open() => throw PsqlException.NoServer();
		public override void Close() { }
		public override void ChangeDatabase(string databaseName) => throw PsqlException.NoServer();
		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw PsqlException.NoServer();
		protected override DbCommand CreateDbCommand() => new PsqlCommand(null, this);
	}
}
