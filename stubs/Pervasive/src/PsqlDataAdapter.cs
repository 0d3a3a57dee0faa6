// Stand-in for Pervasive.Data.SqlClient (not served; no Pervasive server here): a data adapter over a command.
using System.Data.Common;

namespace Pervasive.Data.SqlClient {
	public sealed class PsqlDataAdapter : DbDataAdapter {
		public PsqlDataAdapter(PsqlCommand selectCommand) {
			SelectCommand = selectCommand;
		}
	}
}
