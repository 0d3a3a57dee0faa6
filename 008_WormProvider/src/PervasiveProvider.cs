/*
 * Adapts the Worm data-access layer to a PSQL database through the Pervasive.Data.SqlClient
 * ADO.NET classes: it maps CLR types to column types, builds DDL and parameters, and reads the X$
 * catalog tables for schema information. CreateTableUpdateBatch loads the nested DbTableInfo and
 * DbFieldInfo rows and compares them with the adapter's field definitions through
 * DbFieldInfo.Match. It then uses CreateField to produce DROP, ADD and ALTER statements. The
 * nested classes query through the static DbObject<T>.Provider, so that property is set to this
 * provider before they are loaded. The 8000 limit switches strings and byte arrays to long column
 * and parameter types consistently across CreateField, both CreateParameter overloads and Match.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Pervasive.Data.SqlClient;
using Worm.Core;
using Worm.Resource;

namespace Worm.Provider {
	public sealed class PervasiveProvider : DbProvider {
		/// <summary>
		/// Source-side select expression for date columns in CopyTable: each date is read as text,
		/// so invalid stored dates reach the target as strings instead of failing the read.
		/// </summary>
		private const string CastToVarcharFormat = "CAST({0} AS VARCHAR(10)) AS {0}";
		/// <summary>
		/// Target-side counterpart of CastToVarcharFormat: a date string that ISDATE rejects
		/// becomes NULL, and a valid one is kept.
		/// </summary>
		private const string IsDateFormat = "CASE WHEN ISDATE({0}) = 1 THEN {0} ELSE NULL END AS {0}";

		/// <summary>
		/// Size boundary above which a string or binary field becomes LONGVARCHAR or LONGVARBINARY
		/// in DDL, and a LongVarChar or LongVarBinary parameter.
		/// </summary>
		private const int MaxFieldLength = 8000;

		/// <summary>
		/// Each value type is mapped twice, for itself and its nullable form, to the same
		/// properties. The trailing numbers are extra DbTypeProperties arguments: 40 for string, 18
		/// and 6 for decimal, 16 for byte[]. TimeSpan is stored as BIGINT through
		/// TimeSpanToLongConverter.
		/// </summary>
		protected override Dictionary<Type, DbTypeProperties> CreateSupportedTypes() {
			Dictionary<Type, DbTypeProperties> sqlTypes = new Dictionary<Type, DbTypeProperties>();
			sqlTypes.Add(typeof(int), new DbTypeProperties((int)DbType.Int32, "INTEGER", 0));
			sqlTypes.Add(typeof(int?), new DbTypeProperties((int)DbType.Int32, "INTEGER", 0));
			sqlTypes.Add(typeof(uint), new DbTypeProperties((int)DbType.UInt32, "UINTEGER", 0u));
			sqlTypes.Add(typeof(uint?), new DbTypeProperties((int)DbType.UInt32, "UINTEGER", 0u));
			sqlTypes.Add(typeof(string), new DbTypeProperties((int)DbType.String, "VARCHAR", "", 40));
			sqlTypes.Add(typeof(float), new DbTypeProperties((int)DbType.Single, "REAL", 0F));
			sqlTypes.Add(typeof(float?), new DbTypeProperties((int)DbType.Single, "REAL", 0F));
			sqlTypes.Add(typeof(double), new DbTypeProperties((int)DbType.Double, "DOUBLE", 0D));
			sqlTypes.Add(typeof(double?), new DbTypeProperties((int)DbType.Double, "DOUBLE", 0D));
			sqlTypes.Add(typeof(decimal), new DbTypeProperties((int)DbType.Decimal, "DECIMAL", decimal.Zero, 18, 6));
			sqlTypes.Add(typeof(decimal?), new DbTypeProperties((int)DbType.Decimal, "DECIMAL", decimal.Zero, 18, 6));
			sqlTypes.Add(typeof(DateTime), new DbTypeProperties((int)DbType.DateTime, "DATETIME", DefaultNotNullDbDateTime));
			sqlTypes.Add(typeof(DateTime?), new DbTypeProperties((int)DbType.DateTime, "DATETIME", DefaultNotNullDbDateTime));
			sqlTypes.Add(typeof(bool), new DbTypeProperties((int)DbType.Boolean, "BIT", false));
			sqlTypes.Add(typeof(bool?), new DbTypeProperties((int)DbType.Boolean, "BIT", false));
			sqlTypes.Add(typeof(short), new DbTypeProperties((int)DbType.Int16, "SMALLINT", (short)0));
			sqlTypes.Add(typeof(short?), new DbTypeProperties((int)DbType.Int16, "SMALLINT", (short)0));
			sqlTypes.Add(typeof(ushort), new DbTypeProperties((int)DbType.UInt16, "USMALLINT", (ushort)0));
			sqlTypes.Add(typeof(ushort?), new DbTypeProperties((int)DbType.UInt16, "USMALLINT", (ushort)0));
			sqlTypes.Add(typeof(long), new DbTypeProperties((int)DbType.Int64, "BIGINT", (long)0));
			sqlTypes.Add(typeof(long?), new DbTypeProperties((int)DbType.Int64, "BIGINT", (long)0));
			sqlTypes.Add(typeof(ulong), new DbTypeProperties((int)DbType.UInt64, "UBIGINT", 0ul));
			sqlTypes.Add(typeof(ulong?), new DbTypeProperties((int)DbType.UInt64, "UBIGINT", 0ul));
			sqlTypes.Add(typeof(byte), new DbTypeProperties((int)DbType.Byte, "UTINYINT", (byte)0));
			sqlTypes.Add(typeof(byte?), new DbTypeProperties((int)DbType.Byte, "UTINYINT", (byte)0));
			sqlTypes.Add(typeof(byte[]), new DbTypeProperties((int)DbType.Binary, "BINARY", new byte[0], 16));
			sqlTypes.Add(typeof(Guid), new DbTypeProperties((int)DbType.Guid, "UNIQUEIDENTIFIER", Guid.Empty));
			sqlTypes.Add(typeof(Guid?), new DbTypeProperties((int)DbType.Guid, "UNIQUEIDENTIFIER", Guid.Empty));
			sqlTypes.Add(typeof(Enum), new DbTypeProperties((int)DbType.Int32, "INTEGER", 0));
			sqlTypes.Add(typeof(object), new DbTypeProperties((int)DbType.Object, "UNKNOWN", new object()));
			sqlTypes.Add(typeof(TimeSpan), new DbTypeProperties((int)DbType.Int64, "BIGINT", default(TimeSpan), TimeSpanToLongConverter.Instance));
			sqlTypes.Add(typeof(TimeSpan?), new DbTypeProperties((int)DbType.Int64, "BIGINT", default(TimeSpan), TimeSpanToLongConverter.Instance));

			return sqlTypes;
		}

		/// <summary>
		/// Only sets the connection string on the base ConnectParams; server, database and
		/// credentials are not split out.
		/// </summary>
		public PervasiveProvider(string connectionString) {
			ConnectParams.ConnectionString = connectionString;
		}

		/// <summary>
		/// Unpacks the params into the four-argument constructor, so a null connectParams throws
		/// before the base runs.
		/// </summary>
		public PervasiveProvider(PervasiveParams connectParams)
			: this(connectParams.Server, connectParams.Database, connectParams.User, connectParams.Password) {
		}

		public PervasiveProvider(string server, string database)
			: this(server, database, null, null) {
		}

		public PervasiveProvider(string server, string database, string user, string password)
			: base(server, database, user, password) {
		}

		#region Structure

		/// <summary>
		/// Reports localhost as the only server and enumerates no databases.
		/// </summary>
		public override IEnumerable<string> GetServers() {
			yield return @"localhost";
		}

		public override IEnumerable<string> GetDatabases() {
			yield break;
		}

		public override string DbNowFunction => "NOW()";

		#endregion

		#region Connection

		public override ConnectParams CreateConnectParams() {
			return new PervasiveParams();
		}

		/// <summary>
		/// The master connection uses ordinary fresh params, because no separate master database is
		/// addressed.
		/// </summary>
		protected override ConnectParams CreateMasterConnectParams() {
			return CreateConnectParams();
		}

		/// <summary>
		/// Every connection this provider opens is a PsqlConnection. CreateCommand and
		/// GetDataAdapter cast to the matching Psql types.
		/// </summary>
		protected override DbConnection CreateUnderlyingConnection(ConnectParams connectParams) {
			return new PsqlConnection(connectParams.ConnectionString);
		}

		#endregion

		#region CreateDatabase

		protected override string RenameTableQuery(TableAdapter adapter, string currentTableName) {
			return "";
		}

		protected override string RenameFieldQuery(TableAdapter adapter, string oldFieldName, string newFieldName) {
			return "ALTER TABLE " + ObjectName(adapter.TableName) + " RENAME COLUMN " + ObjectName(oldFieldName) +
				   " TO " + ObjectName(newFieldName);
		}

		/// <summary>
		/// Produces one CREATE TABLE with the comma-separated CreateField output for each creatable
		/// field. The counter only decides whether a comma precedes the field.
		/// </summary>
		protected override string CreateTableQuery(TableAdapter adapter) {
			StringBuilder sb = new StringBuilder();
			
			sb.AppendFormat("CREATE TABLE {0} (", ObjectName(adapter.TableName));

			int fieldsCount = 0;
			foreach (FieldDef field in adapter.CreatableFields) {
				if (fieldsCount++ > 0)
					sb.Append(',');
				sb.Append(CreateField(adapter, field));
			}
			sb.Append(')');
			return sb.ToString();
		}

		/// <summary>
		/// Identity fields get just the name and IDENTITY, with no type, default or nullability.
		/// For example, a non-nullable string of Size 10000 becomes "Notes" LONGVARCHAR NOT NULL. A
		/// non-nullable int gets INTEGER, the FormatSizeAndScale suffix, the DEFAULT clause and
		/// then NOT NULL.
		/// </summary>
		private string CreateField(TableAdapter adapter, FieldDef field) {
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("{0} ", ObjectName(field.DbName));
			if (field.IsIdentity) {
				sb.Append("IDENTITY");
				return sb.ToString();
			}
			DbTypeProperties prop = field.DbTypeProp;
			if (prop.DbType == (int)DbType.String && field.Size > MaxFieldLength) {
				sb.Append("LONGVARCHAR");
			}
			else if (prop.DbType == (int)DbType.Binary && field.Size > MaxFieldLength) {
				sb.Append("LONGVARBINARY");
			}
			else {
				sb.Append(prop.SqlType);
				FormatSizeAndScale(field, sb);
			}
			// String and binary columns never receive a DEFAULT clause here. DbFieldInfo.Match
			// mirrors this by requiring a default only for other types.
			if (!field.IsNullable &&
				prop.DbType != (int)DbType.String &&
				prop.DbType != (int)DbType.Binary) {
				sb.Append(CreateFieldConstraint(adapter, field));
			}
			sb.Append(!field.IsNullable ? " NOT NULL" : " NULL");
			return sb.ToString();
		}

		protected override void InsertDbObject<TObj>(TObj dbObject, Result result) {
			TableAdapter adapter = dbObject.GetAdapter();

			using (WormConnection connection = GetConnection(null)) {
				using (DbCommand command = CreateCommand(connection, adapter.InsertQuery, CreateParameters(adapter.InsertableFields, dbObject))) {
					command.ExecuteNonQuery();

					int id = Convert.ToInt32(CreateCommand(connection, SelectIdentityQuery(adapter)).ExecuteScalar());

					if (id > 0)
						adapter.IdentityField.SetConvertValue(dbObject, id);
					else
						result.AddError("Inserting DbObject failed");
				}
			}
		}

		protected override string SelectIdentityQuery(TableAdapter adapter) {
			return "SELECT @@IDENTITY";
		}

		/// <summary>
		/// Works in three passes with case-insensitive name matching. It drops columns absent from
		/// the definitions, adds new columns with their indexes, and alters columns that Match
		/// rejects.
		/// </summary>
		protected override IEnumerable<string> CreateTableUpdateBatch(TableAdapter adapter, Result result) {
			List<string> table = new List<string>();

			// DbTableInfo.Get and its Fields query run through these static providers, so they
			// must point here before loading.
			DbObject<DbTableInfo>.Provider = DbObject<DbFieldInfo>.Provider = this;

			DbTableInfo dbTableInfo = DbTableInfo.Get(adapter.TableName);
			var existingFields = dbTableInfo.Fields;
			var targetFields = adapter.CreatableFields;

			var strcmp = StringComparer.InvariantCultureIgnoreCase;

			foreach (DbFieldInfo field in existingFields.Where(c => !Array.Exists(targetFields, f => strcmp.Equals(f.DbName, c.ColumnName)))) {
				result.AddInfo(string.Format(Strings.TableFieldRemoving, field.ColumnName, adapter.TableName));
				table.Add("ALTER TABLE " + ObjectName(adapter.TableName) + " DROP COLUMN " + ObjectName(field.ColumnName) + "; ");
			}

			foreach (FieldDef field in targetFields.Where(f => !existingFields.Exists(c => strcmp.Equals(c.ColumnName, f.DbName)))) {
				result.AddInfo(string.Format(Strings.TableFieldAdding, field.DbName, adapter.TableName));
				table.Add("ALTER TABLE " + ObjectName(adapter.TableName) + " ADD " + CreateField(adapter, field) + "; ");
				if (field.IsUnique || field.IsIndexed) {
					table.Add(CreateIndexQuery(adapter, field));
				}
			}

			foreach (FieldDef field in targetFields) {
				// SingleOrDefault throws if two existing columns differ only by case. A column
				// added in the previous pass has no existing entry and is skipped here.
				DbFieldInfo col = existingFields.SingleOrDefault(c => strcmp.Equals(c.ColumnName, field.DbName));
				if (col == null || col.Match(field))
					continue;
				result.AddInfo(string.Format(Strings.TableFieldUpdating, field.DbName, adapter.TableName));
				// Indexes on the column are dropped before ALTER COLUMN and recreated afterwards
				// when required. Identity columns keep theirs.
				if (!field.IsIdentity) {
					table.AddRange(CreateDropIndexesQuery(adapter, field.DbName));
				}
				// Existing NULLs are replaced first when a nullable column becomes NOT NULL, so
				// the ALTER does not fail on stored rows.
				if (col.IsNullable && !field.IsNullable) {
					table.Add(CreateUpdateNullValueQuery(adapter, field));
				}
				table.Add("ALTER TABLE " + ObjectName(adapter.TableName) + " ALTER COLUMN " + CreateField(adapter, field) +
						  "; ");
				if (field.IsUnique || field.IsIndexed) {
					//unique identifier is almost always generated by a program, so additional index isn't required in the database
					if (field.Type != typeof(Guid)) {
						table.Add(CreateIndexQuery(adapter, field));
					}
				}
			}
			return table;
		}

		#endregion

		#region Schema

		public override IEnumerable<string> GetTables() {
			return GetTablesInfo().Select(tbi => tbi.Name);
		}

		/// <summary>
		/// Sets both info classes' providers, because DbTableInfo.Fields loads DbFieldInfo rows,
		/// then returns only non-system tables.
		/// </summary>
		public override IEnumerable<ITableInfo> GetTablesInfo() {
			DbObject<DbFieldInfo>.Provider = DbObject<DbTableInfo>.Provider = this;
			return DbObject<DbTableInfo>.Where(ti => !ti.IsSystem).Load();
		}

		/// <summary>
		/// Joins X$Field twice: CL finds the column, and IDX finds the row of the same file whose
		/// offset equals the index number. That row's name is returned as the index name. Both
		/// literals are escaped, and results follow index number and part order.
		/// </summary>
		protected override IEnumerable<string> GetFieldIndexes(TableAdapter adapter, string columnName) {
			string query = @"SELECT IDX.Xe$Name, Xf$Name
					FROM X$Index, X$Field AS CL, X$Field AS IDX, X$File
					WHERE Xi$Field = CL.Xe$Id And Xi$File = Xf$Id AND IDX.Xe$File = Xf$Id AND IDX.Xe$DataType = 255 AND Xi$Number = IDX.Xe$Offset
					AND Xf$Name = '" + EscapeLiteral(adapter.TableName) + "' AND CL.Xe$Name = '" + EscapeLiteral(columnName) + @"'
					ORDER BY Xi$Number, Xi$Part";

			List<string> indexList = new List<string>();
			using (WormConnection connection = GetConnection(null))
			using (DbCommand command = CreateCommand(connection, query))
			using (DbDataReader dr = command.ExecuteReader(CommandBehavior.SingleResult)) {
				while (dr.Read()) {
					indexList.Add((string)dr[0]);
				}
			}

			return indexList;
		}

		/// <summary>
		/// For example, a unique field Code on table Items gives CREATE UNIQUE INDEX "IX_Code" ON
		/// "Items"("Code"). The index name is passed through Truncate(20).
		/// </summary>
		protected override string CreateIndexQuery(TableAdapter adapter, FieldDef field) {
			return string.Format("CREATE {0}INDEX {1} ON {2}({3})",
				field.IsUnique ? "UNIQUE " : "",
				ObjectName(("IX_" + field.DbName).Truncate(20)),
				ObjectName(adapter.TableName),
				ObjectName(field.DbName));
		}

		public override DbProvider CreateProvider(ConnectParams connectParams) {
			return new PervasiveProvider((PervasiveParams)connectParams);
		}

		#endregion

		#region Utility

		/// <summary>
		/// Doubles single quotes for embedding in a quoted SQL literal, so O'Brien becomes
		/// O''Brien. A null input returns null.
		/// </summary>
		private static string EscapeLiteral(string value) {
			return value?.Replace("'", "''");
		}

		protected override string CreateFieldConstraint(TableAdapter adapter, FieldDef field) {
			return " DEFAULT " + FormatValue(field.ConvertedDefaultValue);
		}

		/// <summary>
		/// Quotes each dotted part separately, so dbo.Orders becomes "dbo"."Orders".
		/// StripObjectName reverses this. A null name throws from Replace.
		/// </summary>
		public override string ObjectName(string name) {
			return '"' + name.Replace(".", "\".\"") + '"';
		}

		public override string StripObjectName(string name) {
			return name.Trim('\"').Replace("\".\"", ".");
		}

		/// <summary>
		/// Every parameter renders as the bare prefix regardless of name. Generated placeholders
		/// are therefore identical, and only parameter order tells them apart.
		/// </summary>
		public override string ParameterName(string name) {
			return ParameterPrefix.ToString();
		}

		public override char ParameterPrefix => '?';

		/// <summary>
		/// Schemas are not modelled: the schema always counts as existing, and creating or
		/// transferring one only yields a warning.
		/// </summary>
		public override bool SchemaExists(TableAdapter adapter) {
			return true;
		}

		public override Result CreateSchema(TableAdapter adapter) {
			return new Result().AddWarning("PervasiveProvider", "Schemas not supported");
		}

		public override Result TransferFromSchema(string currentSchema, TableAdapter adapter) {
			return new Result().AddWarning("PervasiveProvider", "Schemas not supported");
		}

		public override bool TableExists(TableAdapter adapter) {
			string tableName = adapter.TableName;
			return TableExists(tableName);
		}
		/// <summary>
		/// ExecuteScalar returns null when no row matches, which is the only case reported as
		/// missing.
		/// </summary>
		public override bool FieldExists(TableAdapter adapter, string fieldDbName) {
			string query = string.Format(@"SELECT ""Xe$Id""  FROM ""X$Field"" CL INNER JOIN ""X$File"" T ON T.""Xf$Id"" = CL.""Xe$File"" WHERE CL.""Xe$Name"" = '{0}' AND T.""Xf$Name""='{1}'", EscapeLiteral(fieldDbName), EscapeLiteral(adapter.TableName));
			using (WormConnection connection = GetConnection(null))
			using (DbCommand command = CreateCommand(connection, query)) {
				return command.ExecuteScalar() != null;
			}
		}
		/// <summary>
		/// Existence is probed by running a query against the table. Only PsqlException number
		/// -1305 yields false; any other PsqlException falls through to true, and other exception
		/// types propagate.
		/// </summary>
		public override bool TableExists(string tableName) {
			string query = @"SELECT TOP 1 * FROM " + ObjectName(tableName);
			try {
				using (WormConnection connection = GetConnection(null))
				using (DbCommand command = CreateCommand(connection, query)) {
					command.ExecuteNonQuery();
				}
			}
			catch (PsqlException e) {
				if (e.Number == -1305)
					return false;
			}
			return true;
		}

		public override bool DatabaseExists() {
			return true;
		}

		/// <summary>
		/// Booleans are sent as 1 or 0 and null as DBNull. DbType comes from the field's mapping. A
		/// string or byte array longer than 8000 then gets a long Psql type, for example a
		/// 9000-character string becomes LongVarChar.
		/// </summary>
		public override DbParameter CreateParameter([NotNull] FieldDef field, object value) {
			if (value is bool) {
				bool boolValue = (bool)value;
				value = boolValue ? 1 : 0;
			}
			PsqlParameter parameter = new PsqlParameter(field.DbName, value ?? DBNull.Value) {
				DbType = (DbType)field.DbTypeProp.DbType
			};
			switch (value) {
				case string s when s.Length > MaxFieldLength:
					parameter.PsqlDbType = PsqlDbType.LongVarChar;
					break;
				case byte[] bytes when bytes.Length > MaxFieldLength:
					parameter.PsqlDbType = PsqlDbType.LongVarBinary;
					break;
			}
			return parameter;
		}

		/// <summary>
		/// Unlike the field overload, the declared TypedValue type drives the bool and long-type
		/// checks, and DbType is left unset.
		/// </summary>
		public override DbParameter CreateParameter(KeyValuePair<string, TypedValue> parp) {
			string key = parp.Key;
			object value = parp.Value.Value;
			Type type = parp.Value.Type;
			if (type == typeof(bool)) {
				value = (bool)value ? 1 : 0;
			}
			PsqlParameter parameter = new PsqlParameter(key, value ?? DBNull.Value);
			if (type == typeof(string)) {
				string s = (string)value;
				if (s != null && s.Length > MaxFieldLength) {
					parameter.PsqlDbType = PsqlDbType.LongVarChar;
				}
			}
			else if (type == typeof(byte[])) {
				byte[] bytes = (byte[])value;
				if (bytes != null && bytes.Length > MaxFieldLength) {
					parameter.PsqlDbType = PsqlDbType.LongVarBinary;
				}
			}
			return parameter;
		}

		/// <summary>
		/// Each command carries the provider's CommandTimeout, so every query built here is bounded
		/// the same way.
		/// </summary>
		public override DbCommand CreateCommand(WormConnection connection, string query) {
			return new PsqlCommand(query, (PsqlConnection)connection.Connection) {
				CommandTimeout = CommandTimeout
			};
		}

		#endregion

		#region DbProvider - Database

		/// <summary>
		/// Creating a database is a no-op and DatabaseExists always reports true. Dropping one only
		/// drops its tables.
		/// </summary>
		protected override void CreateDatabaseInternal() {
		}

		protected override void DropDatabaseInternal() {
			DropTables();
		}

		/// <summary>
		/// Tables whose names contain $ are excluded, which keeps the X$ catalog tables out. The
		/// list is loaded from this provider before the adapter is pointed at the target. A failed
		/// table is written to standard error and its result is still appended, so copying
		/// continues.
		/// </summary>
		public override Result CopyDatabaseTo(DbProvider target) {
			DbSet<DbTableInfo> tables = DbObject<DbTableInfo>.Where(ti => !ti.Name.Contains("$")).Load();

			DbObject<DbTableInfo>.Adapter.Provider = target;

			Result result = new Result();
			foreach (DbTableInfo tableInfo in tables) {
				Result r = CopyTable(tableInfo, target);
				if (r.Fail) {
					Console.Error.WriteLine(r);
				}
				result.Append(r);
			}
			return result;
		}

		public override DbDataAdapter GetDataAdapter(DbCommand command) {
			return new PsqlDataAdapter((PsqlCommand)command);
		}

		/// <summary>
		/// Builds one batch and runs it on the target provider. The batch drops the target table if
		/// present, then recreates it with SELECT INTO from OPENROWSET over an ODBC DSN named after
		/// this database. Date columns pass through CastToVarcharFormat on the source side and
		/// IsDateFormat on the target side. Any exception becomes an error in the returned result
		/// instead of propagating.
		/// </summary>
		public override Result CopyTable([NotNull] ITableInfo tableInfo, DbProvider targetProvider) {
			Result copyTableResult = new Result();
			string tableName = tableInfo.Name;
			try {
				DateTime time = DateTime.Now;
				IFieldInfo[] columns = tableInfo.Columns.ToArray();
				string copyDataToServerCommand = string.Format(
					"IF OBJECT_ID('{0}', 'U') IS NOT NULL DROP TABLE [{0}]; " +
					"SELECT {1} INTO [{0}] FROM OPENROWSET ('MSDASQL', 'DSN={3};', 'SELECT {2} FROM \"{0}\"')",
					tableName,
					string.Join(@",", columns.Select(field => field.DataType == DbType.Date ? string.Format(IsDateFormat, field.ColumnName) : ObjectName(field.ColumnName))),
					string.Join(@",", columns.Select(f => f.DataType == DbType.Date ? string.Format(CastToVarcharFormat, f.ColumnName) : ObjectName(f.ColumnName))),
					ConnectParams.Database);

				//Fix Id as PRIMARY KEY
				if (columns.Any(f => f.ColumnName.Equals("Id", StringComparison.InvariantCultureIgnoreCase))) {
					// Appended only when some column is named Id in any letter case. The column is
					// then made NOT NULL INTEGER and declared the primary key.
					copyDataToServerCommand += $@"ALTER TABLE ""{tableName}"" ALTER COLUMN ""Id"" INTEGER NOT NULL; ALTER TABLE ""{tableName}"" ADD PRIMARY KEY(""ID"");";
				}
				ExecuteNonQuery(targetProvider, copyDataToServerCommand);

				// The info message includes the elapsed time in seconds to two decimals.
				copyTableResult.AddInfo($@"Pomyślnie zsynchronizowano {tableName}, {(DateTime.Now - time).TotalSeconds:N2}s");
			}
			catch (Exception ex) {
				copyTableResult.AddError("Błąd przy synchronizacji " + tableName + ":").AddError(ex);
			}
			return copyTableResult;
		}

		/// <summary>
		/// Static helper that forwards to the given provider, so the copy batch runs on the target
		/// and not on this provider.
		/// </summary>
		public static void ExecuteNonQuery(DbProvider provider, string query) {
			provider.ExecuteNonQuery(query);
		}

		#endregion

		#region Schema info classes

		/// <summary>
		/// Each catalog file becomes one row with a constant Id of 1. The real key is SysId, and
		/// IsSystem is set only when Xf$Flags equals 16. The query is used as written, with {1} as
		/// the slot for filters.
		/// </summary>
		[DbTable(TableFlags.VolatileCache)]
		[DbCache(CacheMode.Disabled, 100000, 1800)]
		[DbCustomQuery(QueryType.Manual, @"SELECT 1 AS ""Id"", ""Xf$Id"" AS ""SysId"", ""Xf$Name"" AS ""Name"", CAST(CASE WHEN ""Xf$Flags"" = 16 THEN 1 ELSE 0 END AS bit) AS IsSystem FROM ""X$File""{1}")]
		public class DbTableInfo : DbObject<DbTableInfo>, ITableInfo {
			[DbField("SysId")] private int _sysId;
			[DbField("Name")] private string _tableName;

			[DbField]
			public bool IsSystem { get; set; }

			public static DbTableInfo Get(string tableName) {
				return Get(t => t._tableName == tableName);
			}

			public IEnumerable<IFieldInfo> Columns => Fields;

			/// <summary>
			/// Re-queried on every access. Rows with DataTypeNum of 128 or more are excluded, which
			/// includes the 255-typed rows that GetFieldIndexes reads as index names.
			/// </summary>
			public DbSet<DbFieldInfo> Fields => DbObject<DbFieldInfo>.Where(f => f.TableId == _sysId && f.DataTypeNum < 128).Load();
			/// <summary>
			/// The stored name is trimmed for callers. Get compares the untrimmed stored value.
			/// </summary>
			public string Name => _tableName.Trim();
		}

		/// <summary>
		/// Pervasive uses X$ tables for meta-information
		/// </summary>
		[DbTable(TableFlags.VolatileCache)]
		[DbCache(CacheMode.Disabled, 100000, 1800)]
		[DbCustomQuery(QueryType.Manual, @"SELECT 1 AS ""Id"",""Xe$File"" AS ""TableId"", ""Xe$Name"" AS ""Name"", ""Xe$DataType"" AS ""DataType"", ""Xe$Size"" AS ""Size"",""Xe$Dec"" AS ""Scale"", ""Xe$Flags"" AS ""Flags"", CAST(CASE WHEN MOD(FLOOR(IDX.Xi$Flags),2) = 0 THEN '1' ELSE '0' END AS bit) AS IsUnique, CAST(CASE WHEN MOD(FLOOR(IDX.Xi$Flags / POWER(2,8)),2) = 1 THEN '1' ELSE '0' END AS bit) AS IsIndexed, ""X$Attrib"".""Xa$Attrs"" AS DefValue FROM ""X$Field"" LEFT JOIN (SELECT Xi$File, MAX(Xi$Flags) AS Xi$Flags, Xi$Field FROM ""X$Index"" GROUP BY Xi$Field, Xi$File) AS IDX ON IDX.Xi$File = Xe$File AND IDX.Xi$Field = Xe$Id LEFT JOIN ""X$Attrib"" ON ""X$Attrib"".""Xa$Id"" = ""X$Field"".""Xe$Id"" AND ""Xa$Type"" = 'D' {1} ORDER BY ""X$Field"".""Xe$Id"" ")]
		public class DbFieldInfo : DbObject<DbFieldInfo>, IFieldInfo {
			/// <summary>
			/// Column rows are joined to a grouped index row per field and to the D-type X$Attrib
			/// row for the default. IsUnique and IsIndexed are derived from bits of the largest
			/// index flags value.
			/// </summary>
			[DbField("TableId")]
			internal int TableId;

			[DbField("Name")]
			private string _columnName;

			[DbField("DataType")]
			public int DataTypeNum;

			[DbField("Size")]
			private int _size;

			[DbField("Scale")]
			private object _scale;

			[DbField("Flags")]
			private int _flags;

			[DbField("IsIndexed")]
			public bool IsIndexed;

			[DbField("IsUnique")]
			public bool IsUnique;

			[DbField(int.MaxValue, FieldFlags.Clob)]
			public string DefValue;

			/// <summary>
			/// Type code 21 reports -1, which Match treats as unbounded. For String types the
			/// stored size is one larger than the reported size, so a stored 41 reports 40.
			/// </summary>
			public int Size {
				get {
					if (DataTypeNum == 21)
						return -1;
					return DataType == DbType.String ? _size - 1 : _size;
				}
			}

			public int Scale => _scale is string s ? (s.Length > 0 ? s[0] : 0) : Convert.ToInt32(_scale);

			public bool IsNullable => (_flags & 4) != 0;

			/// <summary>
			/// Integer codes 1 and 15 and unsigned code 14 choose their width from the stored size;
			/// for example, code 14 with size 4 gives UInt32. Codes 0 and 21 are Binary when flag
			/// bit 4096 is set. Any unmapped code throws, and so does every caller that reads
			/// DataType, such as Match and CopyTable.
			/// </summary>
			public DbType DataType {
				get {
					switch (DataTypeNum) {
						case 1:
						case 15:
							switch (_size) {
								case 2:
									return DbType.Int16;
								case 8:
									return DbType.Int64;
								default:
									return DbType.Int32;
							}
						case 3:
							return DbType.Date;
						case 14:
							switch (_size) {
								case 2:
									return DbType.UInt16;
								case 4:
									return DbType.UInt32;
								case 8:
									return DbType.UInt64;
								default:
									return DbType.Byte;
							}
						case 2:
							return _size == 4 ? DbType.Single : DbType.Double;
						case 5:
						case 8:
						case 19:
							return DbType.Decimal;
						case 11:
						case 12:
							return DbType.String;
						case 7:
						case 16:
							return DbType.Boolean;
						case 21:
							return (_flags & 4096) != 0 ? DbType.Binary : DbType.String;
						case 27:
							return DbType.Guid;
						case 4:
						case 20:
						case 30:
							return DbType.DateTime;
						case 0:
							return (_flags & 4096) != 0 ? DbType.Binary : DbType.String;
						default:
							throw new ArgumentOutOfRangeException();
					}
				}
			}

			public string ColumnName => _columnName.Trim();

			/// <summary>
			/// Returns false at the first difference. An identity field counts as unique, and a
			/// missing index is ignored for Guid fields and unique columns, mirroring
			/// CreateTableUpdateBatch.
			/// </summary>
			public bool Match(FieldDef field) {
				if (((IFieldInfo)this).DataType != (DbType)field.DbTypeProp.DbType)
					return false;
				if (((IFieldInfo)this).IsNullable != field.IsNullable)
					return false;
				if (IsUnique != (field.IsUnique || field.IsIdentity))
					return false;
				if (!IsIndexed && field.IsIndexed && !IsUnique && field.Type != typeof(Guid))
					return false;
				// A NOT NULL non-identity column other than string or binary must carry a default,
				// because CreateField always emits one for it; a missing default forces an ALTER.
				if (!field.IsNullable && !field.IsIdentity && ((IFieldInfo)this).DataType != DbType.String && ((IFieldInfo)this).DataType != DbType.Binary && string.IsNullOrEmpty(DefValue))
					return false;
				bool sizeMismatch = false;
				if (((IFieldInfo)this).DataType == DbType.String || ((IFieldInfo)this).DataType == DbType.Binary) {
					// The size check is skipped when an unbounded column (Size -1) meets a field
					// over 8000. A field of 10000 therefore matches, while a field of 200 against
					// -1 mismatches.
					if (((IFieldInfo)this).Size >= 0 || field.Size <= MaxFieldLength)
						sizeMismatch = ((IFieldInfo)this).Size != field.Size;
				}
				else if (((IFieldInfo)this).DataType == DbType.Decimal) {
					// Decimal storage size is compared with half the precision plus one, so
					// precision 18 expects stored size 10 and scale must match exactly.
					sizeMismatch = ((IFieldInfo)this).Size != field.Size / 2 + 1 || ((IFieldInfo)this).Scale != field.Scale;
				}
				return !sizeMismatch;
			}

			/// <summary>
			/// Matches on the trimmed column name with ordinary case-sensitive string equality.
			/// </summary>
			public static DbFieldInfo Get(int tableId, string fieldDbName) {
				return Get(fi => fi.TableId == tableId && fi.ColumnName == fieldDbName);
			}
		}

		#endregion

	}
}
