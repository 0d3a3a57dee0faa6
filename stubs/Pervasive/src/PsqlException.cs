// Stand-in for Pervasive.Data.SqlClient (not served; no Pervasive server here): the error a Pervasive call reports.
using System.Data.Common;

namespace Pervasive.Data.SqlClient {
	public sealed class PsqlException : DbException {
		public int Number { get; }

		public PsqlException(string message, int number) : base(message) {
			Number = number;
		}

		internal static PsqlException NoServer() {
			return new PsqlException("No Pervasive server is available on this machine (Pervasive.Data.SqlClient stand-in).", -1);
		}
	}
}
