// Stand-in for Pervasive.Data.SqlClient (not served; no Pervasive server here): a command; running it reports that no server is here.
using System.Data;
using System.Data.Common;

namespace Pervasive.Data.SqlClient {
	public sealed class PsqlCommand : DbCommand {
		private readonly PsqlParameterCollection _parameters = new PsqlParameterCollection();

		public PsqlCommand(string commandText, PsqlConnection connection) {
			CommandText = commandText;
			DbConnection = connection;
		}

		public override string CommandText { get; set; }
		public override int CommandTimeout { get; set; }
		public override CommandType CommandType { get; set; } = CommandType.Text;
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; }
		protected override DbConnection DbConnection { get; set; }
		protected override DbParameterCollection DbParameterCollection => _parameters;
		protected override DbTransaction DbTransaction { get; set; }

		public override void Cancel() { }
		public override void Prepare() { }
		/// <summary>
		/// Unlike the real provider, which runs the command on the server, every execute throws
		/// here.
		/// </summary>
		public override int ExecuteNonQuery() => throw PsqlException.NoServer();
		public override object ExecuteScalar() => throw PsqlException.NoServer();
		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => throw PsqlException.NoServer();
		protected override DbParameter CreateDbParameter() => new PsqlParameter(null, null);
	}
}
