/*
 * Adapts the ORM's provider to SQL Server: it maps CLR types to column types, quotes names, builds
 * parameters and commands, and creates, renames and updates tables and databases with T-SQL. Table
 * updates compare the adapter's fields with the catalog columns read through DbFieldInfo, then
 * emit drop, add and alter statements together with their indexes and default constraints.
 * Database-level commands run on a master connection, since the target database may not exist.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Microsoft.Data.SqlClient;
using Worm.Core;
using Worm.Resource;

namespace Worm.Provider {
	/// <summary>SQL Server through Microsoft.Data.SqlClient; table schemas are SQL Server schemas.</summary>
	public sealed class MsSqlProvider : DbProvider {
		/// <summary>
		/// Largest declared nvarchar length; longer text and binary fields become (max) columns,
		/// and longer string values are sent with size -1.
		/// </summary>
		private const int MaxNVarcharLength = 4000;

		protected override Dictionary<Type, DbTypeProperties> CreateSupportedTypes() {
			var sqlTypes = new Dictionary<Type, DbTypeProperties>();
			// Registers the type and its nullable form with the same properties, so an int? column
			// maps like an int.
			void Add<TValue>(DbType dbType, string sqlType, object defaultValue, int size = 0, int scale = 0) where TValue : struct {
				sqlTypes.Add(typeof(TValue), new DbTypeProperties((int)dbType, sqlType, defaultValue, size, scale));
				sqlTypes.Add(typeof(TValue?), new DbTypeProperties((int)dbType, sqlType, defaultValue, size, scale));
			}
			Add<int>(DbType.Int32, "INT", 0);
			// Unsigned types go one size up because their range does not fit the signed type of
			// the same width: uint reaches 4294967295, beyond INT's 2147483647, and ushort reaches
			// 65535, beyond SMALLINT's 32767.
			Add<uint>(DbType.Int64, "BIGINT", 0u);
			Add<short>(DbType.Int16, "SMALLINT", (short)0);
			Add<ushort>(DbType.Int32, "INT", (ushort)0);
			Add<long>(DbType.Int64, "BIGINT", 0L);
			Add<byte>(DbType.Byte, "TINYINT", (byte)0);
			Add<float>(DbType.Single, "REAL", 0F);
			Add<double>(DbType.Double, "FLOAT", 0D);
			// Decimal columns get precision 18 and scale 6, which leaves twelve digits before the
			// point and six after it.
			Add<decimal>(DbType.Decimal, "DECIMAL", decimal.Zero, 18, 6);
			Add<DateTime>(DbType.DateTime, "DATETIME", DefaultNotNullDbDateTime);
			Add<bool>(DbType.Boolean, "BIT", false);
			Add<Guid>(DbType.Guid, "UNIQUEIDENTIFIER", Guid.Empty);
			// Strings are registered with size 50 and byte arrays with size 16; a field longer
			// than 4000 becomes a (max) column in ColumnType.
			sqlTypes.Add(typeof(string), new DbTypeProperties((int)DbType.String, "NVARCHAR", "", 50));
			sqlTypes.Add(typeof(byte[]), new DbTypeProperties((int)DbType.Binary, "VARBINARY", new byte[0], 16));
			sqlTypes.Add(typeof(Enum), new DbTypeProperties((int)DbType.Int32, "INT", 0));
			// TimeSpan has no matching column type here, so it is stored in a BIGINT through
			// TimeSpanToLongConverter.
			sqlTypes.Add(typeof(TimeSpan), new DbTypeProperties((int)DbType.Int64, "BIGINT", default(TimeSpan), TimeSpanToLongConverter.Instance));
			sqlTypes.Add(typeof(TimeSpan?), new DbTypeProperties((int)DbType.Int64, "BIGINT", default(TimeSpan), TimeSpanToLongConverter.Instance));
			return sqlTypes;
		}

		public MsSqlProvider(MsSqlParams connectParams)
			: this(connectParams.Server, connectParams.Database, connectParams.User, connectParams.Password) {
		}

		public MsSqlProvider(string server, string database, string user, string password)
			: base(server, database, user, password) {
		}

		#region Structure and connection

		public override IEnumerable<string> GetServers() {
			yield return "(local)";
		}

		public override IEnumerable<string> GetDatabases() {
			var list = new List<string>();
			using (WormConnection connection = GetMasterConnection())
			using (DbCommand command = CreateCommand(connection, "SELECT name FROM sys.databases"))
			using (DbDataReader reader = command.ExecuteReader())
				while (reader.Read())
					list.Add(reader.GetString(0));
			return list;
		}

		public override string DbNowFunction => "GETDATE()";

		public override ConnectParams CreateConnectParams() => new MsSqlParams();
		protected override ConnectParams CreateMasterConnectParams() => new MsSqlParams { Database = "master" };

		protected override DbConnection CreateUnderlyingConnection(ConnectParams connectParams) {
			return new SqlConnection(connectParams.ConnectionString);
		}

		public override DbProvider CreateProvider(ConnectParams connectParams) {
			return new MsSqlProvider(new MsSqlParams(connectParams));
		}

		#endregion

		#region Names, parameters, commands

		/// <summary>[schema].[name]: each dot-separated part is bracketed.</summary>
		public override string ObjectName(string name) {
			// Closing brackets are doubled before the dots are replaced, so the brackets that the
			// dot step inserts stay single: "plan.Sched]ule" becomes "[plan].[Sched]]ule]".
			return "[" + name.Replace("]", "]]").Replace(".", "].[") + "]";
		}

		public override string StripObjectName(string name) {
			// Reverses ObjectName: "[plan].[Schedule]" loses its outer brackets and becomes
			// "plan].[Schedule", then "plan.Schedule".
			return name.Trim('[', ']').Replace("].[", ".").Replace("]]", "]");
		}

		public override DbParameter CreateParameter([NotNull] FieldDef field, object value) {
			// A null value is sent as DBNull, and the DbType comes from the field's registered
			// type, not from the value.
			var parameter = new SqlParameter(ParameterName(field.DbName), value ?? DBNull.Value) {
				DbType = (DbType)field.DbTypeProp.DbType
			};
			// Long texts go as nvarchar(max) so a value is never cut to the column's declared size.
			if (value is string s && s.Length > MaxNVarcharLength)
				parameter.Size = -1;
			return parameter;
		}

		public override DbParameter CreateParameter(KeyValuePair<string, TypedValue> parp) {
			return new SqlParameter(ParameterName(parp.Key), parp.Value.Value ?? DBNull.Value);
		}

		public override DbCommand CreateCommand(WormConnection connection, string query) {
			return new SqlCommand(query, (SqlConnection)connection.Connection) {
				CommandTimeout = CommandTimeout
			};
		}

		public override DbDataAdapter GetDataAdapter(DbCommand command) {
			return new SqlDataAdapter((SqlCommand)command);
		}

		private static KeyValuePair<string, TypedValue> Param(string name, string value) {
			return new KeyValuePair<string, TypedValue>(name, new TypedValue(typeof(string), value));
		}

		protected override string SelectIdentityQuery(TableAdapter adapter) {
			// Runs in the insert's batch, where SCOPE_IDENTITY sees the inserted row.
			return "SELECT CAST(SCOPE_IDENTITY() AS INT)";
		}

		/// <summary>
		/// Makes a Unicode literal with its quotes doubled: O'Neil becomes N'O''Neil'.
		/// </summary>
		private string Literal(string value) => "N'" + value.Replace("'", "''") + "'";

		#endregion

		#region Tables

		private string CreateField(TableAdapter adapter, FieldDef field, bool withDefault) {
			// The identity check comes first, so an identity field is NOT NULL without a default
			// even when it is marked nullable. A nullable field gets no default. A NOT NULL field
			// gets its default constraint only when withDefault is set.
			var sb = new StringBuilder(ObjectName(field.DbName)).Append(' ').Append(ColumnType(field));
			if (field.IsIdentity)
				return sb.Append(" IDENTITY(1,1) NOT NULL").ToString();
			if (field.IsNullable)
				return sb.Append(" NULL").ToString();
			sb.Append(" NOT NULL");
			if (withDefault)
				sb.Append(CreateFieldConstraint(adapter, field));
			return sb.ToString();
		}

		/// <summary>The column type as the catalog describes it (lower case, max for long texts).</summary>
		private string ColumnType(FieldDef field) {
			DbTypeProperties prop = field.DbTypeProp;
			// Lower case, so the string compares equal to the form DbFieldInfo.Match rebuilds from
			// the catalog; for example, a string field of size 5000 gives "nvarchar(max)".
			if ((prop.DbType == (int)DbType.String || prop.DbType == (int)DbType.Binary) && field.Size > MaxNVarcharLength)
				return prop.SqlType.ToLowerInvariant() + "(max)";
			var sb = new StringBuilder(prop.SqlType.ToLowerInvariant());
			FormatSizeAndScale(field, sb);
			return sb.ToString();
		}

		protected override string CreateTableQuery(TableAdapter adapter) {
			var columns = adapter.CreatableFields.Select(f => CreateField(adapter, f, true)).ToList();
			// A table with an identity field gets a primary key on it, named PK_ plus the adapter
			// name; other tables get no primary key.
			if (adapter.IdentityField != null)
				columns.Add("CONSTRAINT " + ObjectName("PK_" + adapter.Name) + " PRIMARY KEY (" + ObjectName(adapter.IdentityField.DbName) + ")");
			return "CREATE TABLE " + ObjectName(adapter.TableName) + " (" + string.Join(", ", columns) + ")";
		}

		protected override string RenameTableQuery(TableAdapter adapter, string currentTableName) {
			return "EXEC sp_rename " + Literal(currentTableName) + ", " + Literal(adapter.Name);
		}

		protected override string RenameFieldQuery(TableAdapter adapter, string oldFieldName, string newFieldName) {
			return "EXEC sp_rename " + Literal(adapter.TableName + "." + oldFieldName) + ", " + Literal(newFieldName) + ", 'COLUMN'";
		}

		/// <summary>Drops the default constraint of a column, which SQL Server requires before the column is dropped or changed.</summary>
		private string DropDefaultQuery(TableAdapter adapter, string column) {
			// The constraint's name is looked up when the batch runs and dropped through a dynamic
			// EXEC, because the name is not known while the batch is built. With no default, @df
			// stays null and nothing is dropped. Apostrophes in the table name are doubled because
			// the name sits inside the EXEC string.
			string table = Literal(ObjectName(adapter.TableName));
			return "DECLARE @df sysname = (SELECT name FROM sys.default_constraints WHERE parent_object_id = OBJECT_ID(" + table +
				   ") AND parent_column_id = COLUMNPROPERTY(OBJECT_ID(" + table + "), " + Literal(column) + ", 'ColumnId')); " +
				   "IF @df IS NOT NULL EXEC('ALTER TABLE " + ObjectName(adapter.TableName).Replace("'", "''") + " DROP CONSTRAINT [' + @df + ']')";
		}

		/// <summary>
		/// Drops the columns no adapter of the table maps, adds the missing ones and alters those whose
		/// type or nullability differ: indexes and the default are dropped first, nulls get the default,
		/// then the default and the indexes come back.
		/// </summary>
		protected override IEnumerable<string> CreateTableUpdateBatch(TableAdapter adapter, Result result) {
			var batch = new List<string>();
			string table = ObjectName(adapter.TableName);
			// The columns as the catalog lists them now, in ordinal order, read by the adapter's
			// schema and name.
			List<DbFieldInfo> existing = DbFieldInfo.Load(this, adapter);
			FieldDef[] target = adapter.CreatableFields;
			var strcmp = StringComparer.InvariantCultureIgnoreCase;
			// Columns that other registered adapters map in the same table, compared
			// case-insensitively, so a table shared by several adapters loses none of their
			// columns.
			var mappedElsewhere = new HashSet<string>(Factory.RegisteredAdapters
				.Where(a => a != adapter && strcmp.Equals(a.TableName, adapter.TableName))
				.SelectMany(a => a.CreatableFields).Select(f => f.DbName), strcmp);

			// Indexes and the default constraint are dropped before DROP COLUMN, which SQL Server
			// refuses while either of them depends on the column.
			foreach (DbFieldInfo col in existing.Where(c => !mappedElsewhere.Contains(c.ColumnName) && !target.Any(f => strcmp.Equals(f.DbName, c.ColumnName)))) {
				result.AddInfo(string.Format(Strings.TableFieldRemoving, col.ColumnName, adapter.TableName));
				batch.AddRange(CreateDropIndexesQuery(adapter, col.ColumnName));
				batch.Add(DropDefaultQuery(adapter, col.ColumnName));
				batch.Add("ALTER TABLE " + table + " DROP COLUMN " + ObjectName(col.ColumnName));
			}
			foreach (FieldDef field in target) {
				DbFieldInfo col = existing.FirstOrDefault(c => strcmp.Equals(c.ColumnName, field.DbName));
				if (col == null) {
					result.AddInfo(string.Format(Strings.TableFieldAdding, field.DbName, adapter.TableName));
					batch.Add("ALTER TABLE " + table + " ADD " + CreateField(adapter, field, true));
				}
				else if (!field.IsIdentity && !col.Match(field, ColumnType(field))) {
					result.AddInfo(string.Format(Strings.TableFieldUpdating, field.DbName, adapter.TableName));
					// Same order as a drop: the indexes and the default must go before ALTER
					// COLUMN can change the column.
					batch.AddRange(CreateDropIndexesQuery(adapter, field.DbName));
					batch.Add(DropDefaultQuery(adapter, field.DbName));
					// A column that turns NOT NULL first has its nulls replaced; otherwise the
					// ALTER fails on existing null rows.
					if (col.IsNullable && !field.IsNullable)
						batch.Add(CreateUpdateNullValueQuery(adapter, field));
					batch.Add("ALTER TABLE " + table + " ALTER COLUMN " + CreateField(adapter, field, false));
					// The default dropped above is added back as a separate constraint on the
					// column, because the ALTER COLUMN was built without it.
					if (!field.IsNullable)
						batch.Add("ALTER TABLE " + table + " ADD" + CreateFieldConstraint(adapter, field) + " FOR " + ObjectName(field.DbName));
				}
				else
					continue;
				// Indexed or unique fields get their index back, except Guid fields and
				// nvarchar(max) columns; SQL Server cannot use a max column as an index key.
				if ((field.IsIndexed || field.IsUnique) && field.Type != typeof(Guid) && ColumnType(field) != "nvarchar(max)")
					batch.Add(CreateIndexQuery(adapter, field));
			}
			return batch;
		}

		protected override IEnumerable<string> GetFieldIndexes(TableAdapter adapter, string columnName) {
			// Names of the indexes that include the column, leaving out the primary key.
			const string query = "SELECT DISTINCT i.name FROM sys.indexes i JOIN sys.index_columns ic ON ic.object_id = i.object_id AND ic.index_id = i.index_id " +
								 "JOIN sys.columns c ON c.object_id = ic.object_id AND c.column_id = ic.column_id " +
								 "WHERE i.object_id = OBJECT_ID(@t) AND c.name = @c AND i.is_primary_key = 0";
			var list = new List<string>();
			using (WormConnection connection = GetConnection(null))
			using (DbCommand command = CreateCommand(connection, query)) {
				command.Parameters.Add(CreateParameter(Param("t", ObjectName(adapter.TableName))));
				command.Parameters.Add(CreateParameter(Param("c", columnName)));
				using (DbDataReader reader = command.ExecuteReader())
					while (reader.Read())
						list.Add(reader.GetString(0));
			}
			return list;
		}

		public override IEnumerable<string> GetTables() {
			return GetTablesInfo().Select(t => t.Name);
		}

		public override IEnumerable<ITableInfo> GetTablesInfo() {
			// Both schema classes are pointed at this provider before loading, so their queries
			// run on this database. The assignment is static and stays in place for later loads.
			DbObject<DbTableInfo>.Provider = DbObject<DbFieldInfo>.Provider = this;
			return DbObject<DbTableInfo>.All().Load();
		}

		public override bool SchemaExists(TableAdapter adapter) {
			return string.IsNullOrEmpty(adapter.TableSchema) ||
				   Convert.ToInt32(ExecuteScalar("SELECT COUNT(*) FROM sys.schemas WHERE name = @s", new[] { Param("s", adapter.TableSchema) })) > 0;
		}

		public override Result CreateSchema(TableAdapter adapter) {
			return ExecuteBatch(new[] { "CREATE SCHEMA " + ObjectName(adapter.TableSchema) }, new Result());
		}

		/// <summary>Moves the adapter's table from another schema when only the old one exists.</summary>
		public override Result TransferFromSchema(string currentSchema, TableAdapter adapter) {
			var result = new Result();
			// An empty current schema means dbo: for current "" and name Calendar,
			// [dbo].[Calendar] moves to the adapter's schema. Nothing happens when the old table
			// is missing or the new one already exists.
			string current = (string.IsNullOrEmpty(currentSchema) ? "dbo" : currentSchema) + "." + adapter.Name;
			if (!TableExists(current) || TableExists(adapter))
				return result;
			if (!SchemaExists(adapter))
				result.Append(CreateSchema(adapter));
			return ExecuteBatch(new[] { "ALTER SCHEMA " + ObjectName(adapter.TableSchema ?? "dbo") + " TRANSFER " + ObjectName(current) }, result);
		}

		public override bool TableExists(TableAdapter adapter) {
			return TableExists(adapter.TableName);
		}

		public override bool TableExists(string tableName) {
			// OBJECT_ID with 'U' matches only user tables, so a view of the same name reads as
			// absent.
			return Convert.ToInt32(ExecuteScalar("SELECT CASE WHEN OBJECT_ID(@t, 'U') IS NULL THEN 0 ELSE 1 END", new[] { Param("t", ObjectName(tableName)) })) > 0;
		}

		public override bool FieldExists(TableAdapter adapter, string fieldDbName) {
			return Convert.ToInt32(ExecuteScalar("SELECT CASE WHEN COL_LENGTH(@t, @c) IS NULL THEN 0 ELSE 1 END",
				new[] { Param("t", ObjectName(adapter.TableName)), Param("c", fieldDbName) })) > 0;
		}

		#endregion

		#region Database

		public override bool DatabaseExists() {
			// Checked from master, since connecting to a database that does not exist would fail.
			using (WormConnection connection = GetMasterConnection())
			using (DbCommand command = CreateCommand(connection, "SELECT COUNT(*) FROM sys.databases WHERE name = @d")) {
				command.Parameters.Add(CreateParameter(Param("d", ConnectParams.Database)));
				return Convert.ToInt32(command.ExecuteScalar()) > 0;
			}
		}

		protected override void CreateDatabaseInternal() {
			using (WormConnection connection = GetMasterConnection())
			using (DbCommand command = CreateCommand(connection, "CREATE DATABASE " + ObjectName(ConnectParams.Database)))
				command.ExecuteNonQuery();
		}

		protected override void DropDatabaseInternal() {
			string db = ObjectName(ConnectParams.Database);
			// SINGLE_USER WITH ROLLBACK IMMEDIATE closes other sessions and rolls back their work,
			// so open connections do not block DROP DATABASE.
			using (WormConnection connection = GetMasterConnection())
			using (DbCommand command = CreateCommand(connection, "ALTER DATABASE " + db + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE; DROP DATABASE " + db))
				command.ExecuteNonQuery();
		}

		public override Result CopyDatabaseTo(DbProvider target) {
			return CopyTablesTo(target);
		}

		public override Result CopyTable([NotNull] ITableInfo tableInfo, DbProvider targetProvider) {
			return CopyTableRows(tableInfo, targetProvider);
		}

		/// <summary>A text or binary column without a size, or longer than a nvarchar holds, is made nvarchar(max) / varbinary(max).</summary>
		protected override string CopyColumnType(IFieldInfo column) =>
			(column.DataType == DbType.String || column.DataType == DbType.Binary) && (column.Size <= 0 || column.Size > MaxNVarcharLength)
				? (column.DataType == DbType.String ? "nvarchar(max)" : "varbinary(max)") : base.CopyColumnType(column);

		#endregion

		#region Schema info classes

		/// <summary>
		/// Id is the table's object_id, and Name is "schema.table", the form that DbFieldInfo.Load
		/// matches.
		/// </summary>
		[DbTable(TableFlags.VolatileCache, Schema = "")]
		[DbCustomQuery(QueryType.Manual, "SELECT {0} * FROM (SELECT t.object_id AS Id, s.name + '.' + t.name AS Name FROM sys.tables t " +
										 "JOIN sys.schemas s ON s.schema_id = t.schema_id) q{1}")]
		public class DbTableInfo : DbObject<DbTableInfo>, ITableInfo {
			[DbField]
			public string Name { get; set; }

			public IEnumerable<IFieldInfo> Columns => DbFieldInfo.Load((MsSqlProvider)Provider, Name);
		}

		/// <summary>
		/// One row per column; Id is the ordinal position, unique only within its table. Size is
		/// the character length (-1 for max columns), else the numeric precision, else 0.
		/// </summary>
		[DbTable(TableFlags.VolatileCache, Schema = "")]
		[DbCustomQuery(QueryType.Manual, "SELECT {0} * FROM (SELECT ORDINAL_POSITION AS Id, TABLE_SCHEMA + '.' + TABLE_NAME AS TableName, COLUMN_NAME AS Name, " +
										 "DATA_TYPE AS DataType, ISNULL(CHARACTER_MAXIMUM_LENGTH, ISNULL(NUMERIC_PRECISION, 0)) AS Size, " +
										 "ISNULL(NUMERIC_SCALE, 0) AS Scale, CASE WHEN IS_NULLABLE = 'YES' THEN 1 ELSE 0 END AS IsNullable " +
										 "FROM INFORMATION_SCHEMA.COLUMNS) c{1}")]
		public class DbFieldInfo : DbObject<DbFieldInfo>, IFieldInfo {
			[DbField] internal string TableName;
			[DbField("Name")] private string _columnName;
			[DbField("DataType")] private string _dataType;
			[DbField("Size")] private int _size;
			[DbField("Scale")] private int _scale;
			[DbField("IsNullable")] private bool _isNullable;

			public string ColumnName => _columnName;
			public bool IsNullable => _isNullable;
			public int Size => _size;
			public int Scale => _scale;

			/// <summary>
			/// Maps the catalog type name; any name not listed, such as nvarchar, xml or time,
			/// reads as a string.
			/// </summary>
			public DbType DataType {
				get {
					switch (_dataType) {
						case "int": return DbType.Int32;
						case "smallint": return DbType.Int16;
						case "bigint": return DbType.Int64;
						case "tinyint": return DbType.Byte;
						case "bit": return DbType.Boolean;
						case "real": return DbType.Single;
						case "float": return DbType.Double;
						case "decimal":
						case "numeric":
						case "money": return DbType.Decimal;
						case "date": return DbType.Date;
						case "datetime":
						case "datetime2":
						case "smalldatetime": return DbType.DateTime;
						case "uniqueidentifier": return DbType.Guid;
						case "binary":
						case "varbinary":
						case "image": return DbType.Binary;
						default: return DbType.String;
					}
				}
			}

			/// <summary>Same type (with size or precision) and nullability.</summary>
			public bool Match(FieldDef field, string columnType) {
				string actual = _dataType;
				// Rebuilds the declared form: nvarchar with size 50 gives "nvarchar(50)", size -1
				// gives "nvarchar(max)", and decimal 18,6 gives "decimal(18,6)"; other types stay
				// bare. EndsWith also matches char, varchar and nchar.
				if (_dataType.EndsWith("char") || _dataType.EndsWith("binary"))
					actual += _size < 0 ? "(max)" : "(" + _size + ")";
				else if (_dataType == "decimal" || _dataType == "numeric")
					actual += "(" + _size + "," + _scale + ")";
				// Plain string equality, so ColumnType must produce this lower-case form for an
				// unchanged column to match.
				return actual == columnType && IsNullable == field.IsNullable;
			}

			public static List<DbFieldInfo> Load(MsSqlProvider provider, TableAdapter adapter) {
				return Load(provider, (string.IsNullOrEmpty(adapter.TableSchema) ? "dbo" : adapter.TableSchema) + "." + adapter.Name);
			}

			public static List<DbFieldInfo> Load(MsSqlProvider provider, string schemaAndName) {
				DbObject<DbFieldInfo>.Provider = provider;
				// Ordered by ordinal position, so the columns come back in table order.
				return Where(f => f.TableName == schemaAndName).OrderBy(f => f.Id).Load();
			}
		}

		#endregion
	}
}
