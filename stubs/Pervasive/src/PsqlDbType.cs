// Stand-in for Pervasive.Data.SqlClient (not served; no Pervasive server here): the provider's own column types.
namespace Pervasive.Data.SqlClient {
	public enum PsqlDbType {
		LongVarChar,
		LongVarBinary
	}
}
