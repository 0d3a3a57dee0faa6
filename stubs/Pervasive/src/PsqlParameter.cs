// Stand-in for Pervasive.Data.SqlClient (not served; no Pervasive server here): a command parameter.
using System.Data;
using System.Data.Common;

namespace Pervasive.Data.SqlClient {
	public sealed class PsqlParameter : DbParameter {
		public PsqlParameter(string parameterName, object value) {
			ParameterName = parameterName;
			Value = value;
		}

		public PsqlDbType PsqlDbType { get; set; }
		public override DbType DbType { get; set; }
		public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
		public override bool IsNullable { get; set; }
		public override string ParameterName { get; set; }
		public override string SourceColumn { get; set; }
		public override bool SourceColumnNullMapping { get; set; }
		public override object Value { get; set; }
		public override int Size { get; set; }
		public override void ResetDbType() => DbType = DbType.Object;
	}
}
