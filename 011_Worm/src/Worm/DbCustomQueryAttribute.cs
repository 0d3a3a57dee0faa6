using System;

namespace Worm {
	/// <summary>
	/// A SELECT used in place of the table: {0} takes the row limit (TOP n / LIMIT n), {1} the WHERE
	/// clause. Provider names the provider it is written for (MySql, MsSql...), null for any.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class DbCustomQueryAttribute : Attribute {
		public QueryType Type { get; }
		public string Query { get; }
		public string Provider { get; set; }

		public DbCustomQueryAttribute(QueryType type, string query, string provider = null) {
			Type = type;
			Query = query;
			Provider = provider;
		}
	}
}
