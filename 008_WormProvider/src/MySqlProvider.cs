/*
 * Implements the MySQL dialect of the DbProvider: CLR-to-column type mapping, name quoting,
 * literal formatting, parameters, commands, and creating and migrating tables. Every command text
 * passes through PrefixSchemas, and ObjectName and TableKey apply the same '.'-to-'_' join, so
 * schema-qualified names in SQL, DDL and information_schema lookups all reach the same physical
 * table. The current structure is read from information_schema through the nested DbTableInfo and
 * DbFieldInfo classes, whose static Provider is pointed at this instance before each load.
 * CreateTableUpdateBatch compares those rows with the adapter's fields through ColumnType and
 * DbFieldInfo.Match and turns the differences into ALTER statements. Database-level checks and DDL
 * run on the master connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;
using Worm.Core;
using Worm.Resource;

namespace Worm.Provider {
	/// <summary>
	/// MySQL / MariaDB through MySqlConnector. All tables live in the one database of the
	/// connection: a table schema becomes a name prefix, so "Manufacture.Item" is the table
	/// `Manufacture_Item` (the form the business classes' MySql custom queries use).
	/// </summary>
	public sealed class MySqlProvider : DbProvider {
		/// <summary>
		/// ColumnType, CreateIndexQuery and CopyColumnType share this limit. For example, a string
		/// field of size 20000 becomes longtext, while one of size 16000 stays varchar.
		/// </summary>
		private const int MaxVarcharLength = 16000;

		protected override Dictionary<Type, DbTypeProperties> CreateSupportedTypes() {
			var sqlTypes = new Dictionary<Type, DbTypeProperties>();
			// Each value type is registered both as itself and as its Nullable form, so nullable
			// properties map to the same column type.
			void Add<TValue>(DbType dbType, string sqlType, object defaultValue, int size = 0, int scale = 0) where TValue : struct {
				sqlTypes.Add(typeof(TValue), new DbTypeProperties((int)dbType, sqlType, defaultValue, size, scale));
				sqlTypes.Add(typeof(TValue?), new DbTypeProperties((int)dbType, sqlType, defaultValue, size, scale));
			}
			Add<int>(DbType.Int32, "INT", 0);
			Add<uint>(DbType.UInt32, "INT UNSIGNED", 0u);
			Add<short>(DbType.Int16, "SMALLINT", (short)0);
			Add<ushort>(DbType.UInt16, "SMALLINT UNSIGNED", (ushort)0);
			Add<long>(DbType.Int64, "BIGINT", 0L);
			Add<ulong>(DbType.UInt64, "BIGINT UNSIGNED", 0ul);
			Add<byte>(DbType.Byte, "TINYINT UNSIGNED", (byte)0);
			Add<float>(DbType.Single, "FLOAT", 0F);
			Add<double>(DbType.Double, "DOUBLE", 0D);
			Add<decimal>(DbType.Decimal, "DECIMAL", decimal.Zero, 18, 6);
			Add<DateTime>(DbType.DateTime, "DATETIME", DefaultNotNullDbDateTime);
			// tinyint(1) is kept distinct from plain tinyint, and DbFieldInfo.DataType and Match
			// recognise that exact spelling when reading columns back.
			Add<bool>(DbType.Boolean, "TINYINT(1)", false);
			Add<Guid>(DbType.Guid, "CHAR(36)", Guid.Empty);
			// Strings and byte arrays carry default sizes of 255 and 16.
			sqlTypes.Add(typeof(string), new DbTypeProperties((int)DbType.String, "VARCHAR", "", 255));
			sqlTypes.Add(typeof(byte[]), new DbTypeProperties((int)DbType.Binary, "VARBINARY", new byte[0], 16));
			// Enums are keyed by the Enum base type and stored as INT.
			sqlTypes.Add(typeof(Enum), new DbTypeProperties((int)DbType.Int32, "INT", 0));
			// TimeSpan values are stored in BIGINT columns through TimeSpanToLongConverter.
			sqlTypes.Add(typeof(TimeSpan), new DbTypeProperties((int)DbType.Int64, "BIGINT", default(TimeSpan), TimeSpanToLongConverter.Instance));
			sqlTypes.Add(typeof(TimeSpan?), new DbTypeProperties((int)DbType.Int64, "BIGINT", default(TimeSpan), TimeSpanToLongConverter.Instance));
			return sqlTypes;
		}

		public MySqlProvider(MySqlParams connectParams)
			: this(connectParams.Server, connectParams.Database, connectParams.User, connectParams.Password) {
		}

		public MySqlProvider(string server, string database, string user, string password)
			: base(server, database, user, password) {
		}

		#region Structure and connection

		/// <summary>
		/// Only "localhost" is offered; no server discovery is done.
		/// </summary>
		public override IEnumerable<string> GetServers() {
			yield return "localhost";
		}

		public override IEnumerable<string> GetDatabases() {
			// Runs on the master connection, so it works even when the configured database does
			// not exist yet.
			using (WormConnection connection = GetMasterConnection())
			using (DbCommand command = CreateCommand(connection, "SELECT SCHEMA_NAME FROM information_schema.SCHEMATA"))
			using (DbDataReader reader = command.ExecuteReader()) {
				var list = new List<string>();
				while (reader.Read())
					list.Add(reader.GetString(0));
				return list;
			}
		}

		public override string DbNowFunction => "NOW()";
		public override string IsNullFunction => "IFNULL";
		/// <summary>
		/// For example, TopClause(10) returns "LIMIT 10". LimitAtEnd tells the caller that this
		/// clause belongs at the end of the query.
		/// </summary>
		public override string TopClause(int top) => "LIMIT " + top;
		public override bool LimitAtEnd => true;

		public override ConnectParams CreateConnectParams() => new MySqlParams();
		protected override ConnectParams CreateMasterConnectParams() => new MySqlParams();

		protected override DbConnection CreateUnderlyingConnection(ConnectParams connectParams) {
			return new MySqlConnection(connectParams.ConnectionString);
		}

		public override DbProvider CreateProvider(ConnectParams connectParams) {
			return new MySqlProvider(new MySqlParams(connectParams));
		}

		#endregion

		#region Names, parameters, commands

		/// <summary>`name`, with a schema prefix joined by '_' (see the class comment).</summary>
		public override string ObjectName(string name) {
			// Backticks are doubled and every dot becomes '_'. For example, "a.b.c" gives `a_b_c`
			// and "x`y" gives `x``y`.
			return "`" + name.Replace("`", "``").Replace(".", "_") + "`";
		}

		public override string StripObjectName(string name) {
			// This undoes the quoting only, not the dot join, so `Manufacture_Item` strips to
			// Manufacture_Item.
			return name.Trim('`').Replace("``", "`");
		}

		/// <summary>
		/// This is the unquoted physical name that information_schema stores in TABLE_NAME.
		/// </summary>
		private static string TableKey(string tableName) => tableName.Replace(".", "_");

		public override string FormatValue(object value) {
			if (value is byte[] bytes)
				return "X'" + Convert.ToHexString(bytes) + "'";
			// Backslashes are doubled and single quotes doubled, so O'B\x becomes 'O''B\\x'. Any
			// other type falls back to the base formatting.
			return value is string s ? "'" + s.Replace("\\", "\\\\").Replace("'", "''") + "'" : base.FormatValue(value);
		}

		public override DbParameter CreateParameter([NotNull] FieldDef field, object value) {
			// A null value is sent as DBNull.Value, which becomes SQL NULL.
			return new MySqlParameter(ParameterName(field.DbName), value ?? DBNull.Value);
		}

		public override DbParameter CreateParameter(KeyValuePair<string, TypedValue> parp) {
			return new MySqlParameter(ParameterName(parp.Key), parp.Value.Value ?? DBNull.Value);
		}

		public override DbCommand CreateCommand(WormConnection connection, string query) {
			// Every command, including this provider's own information_schema queries, is
			// rewritten by PrefixSchemas before it runs.
			return new MySqlCommand(PrefixSchemas(query), (MySqlConnection)connection.Connection) {
				CommandTimeout = CommandTimeout
			};
		}

		/// <summary>Given SQL names a table "Schema.Table" (a registered schema); here it is `Schema_Table`.</summary>
		private static string PrefixSchemas(string query) {
			// The schema names come from every registered adapter, without blanks or duplicates.
			// With none registered, the query is returned untouched.
			var schemas = Factory.RegisteredAdapters.Select(a => a.TableSchema).Where(n => !string.IsNullOrEmpty(n)).Distinct().ToList();
			// A match is Schema.Word not preceded by a word character, backtick, dot or quote, and
			// not followed by a word character or dot. Quoted names, three-part names and text
			// right after a quote are therefore left alone. The registered spelling is used, so
			// "manufacture.Item" becomes `Manufacture_Item`.
			return schemas.Count == 0 ? query : Regex.Replace(query, @"(?<![\w`.'])(" + string.Join("|", schemas) + @")\.(\w+)(?![\w.])",
				m => "`" + schemas.First(n => n.Equals(m.Groups[1].Value, StringComparison.OrdinalIgnoreCase)) + "_" + m.Groups[2].Value + "`", RegexOptions.IgnoreCase);
		}

		public override DbDataAdapter GetDataAdapter(DbCommand command) {
			return new MySqlDataAdapter((MySqlCommand)command);
		}

		/// <summary>
		/// Builds a string-typed named value for CreateParameter. Table names passed through it
		/// must already be converted with TableKey.
		/// </summary>
		private static KeyValuePair<string, TypedValue> Param(string name, string value) {
			return new KeyValuePair<string, TypedValue>(name, new TypedValue(typeof(string), value));
		}

		protected override string SelectIdentityQuery(TableAdapter adapter) {
			// LAST_INSERT_ID returns the last AUTO_INCREMENT value generated on the same
			// connection, so the insert and this query need one connection.
			return "SELECT LAST_INSERT_ID()";
		}

		#endregion

		#region Tables

		private string CreateField(TableAdapter adapter, FieldDef field) {
			var sb = new StringBuilder(ObjectName(field.DbName)).Append(' ').Append(ColumnType(field));
			// An identity column gets NOT NULL AUTO_INCREMENT and skips CreateFieldConstraint.
			// Other NOT NULL columns get that constraint appended.
			if (field.IsIdentity)
				return sb.Append(" NOT NULL AUTO_INCREMENT").ToString();
			if (!field.IsNullable)
				sb.Append(" NOT NULL").Append(CreateFieldConstraint(adapter, field));
			else
				sb.Append(" NULL");
			return sb.ToString();
		}

		/// <summary>The column type as information_schema.COLUMNS.COLUMN_TYPE writes it (lower case, no integer widths).</summary>
		private string ColumnType(FieldDef field) {
			// The lower-case result is what DbFieldInfo.Match compares against.
			DbTypeProperties prop = field.DbTypeProp;
			if (prop.DbType == (int)DbType.String && field.Size > MaxVarcharLength)
				return "longtext";
			if (prop.DbType == (int)DbType.Binary && field.Size > MaxVarcharLength)
				return "longblob";
			var sb = new StringBuilder(prop.SqlType.ToLowerInvariant());
			FormatSizeAndScale(field, sb);
			return sb.ToString();
		}

		protected override string CreateTableQuery(TableAdapter adapter) {
			var columns = adapter.CreatableFields.Select(f => CreateField(adapter, f)).ToList();
			// Only the identity field becomes the primary key; a table without one is created with
			// no primary key.
			if (adapter.IdentityField != null)
				columns.Add("PRIMARY KEY (" + ObjectName(adapter.IdentityField.DbName) + ")");
			return "CREATE TABLE " + ObjectName(adapter.TableName) + " (" + string.Join(", ", columns) + ") ENGINE=InnoDB DEFAULT CHARSET=utf8mb4";
		}

		protected override string CreateIndexQuery(TableAdapter adapter, FieldDef field) {
			// The index is named IX_ plus the field name, cut to MySQL's 64-character identifier
			// limit. A string column over MaxVarcharLength is longtext, and MySQL indexes it only
			// by a prefix, hence (255).
			return string.Format("CREATE {0}INDEX {1} ON {2}({3}{4})", field.IsUnique ? "UNIQUE " : "",
				ObjectName(("IX_" + field.DbName).Truncate(64)), ObjectName(adapter.TableName), ObjectName(field.DbName),
				field.Size > MaxVarcharLength && field.DbTypeProp.DbType == (int)DbType.String ? "(255)" : "");
		}

		protected override string RenameTableQuery(TableAdapter adapter, string currentTableName) {
			return "RENAME TABLE " + ObjectName(currentTableName) + " TO " + ObjectName(adapter.TableName);
		}

		protected override string RenameFieldQuery(TableAdapter adapter, string oldFieldName, string newFieldName) {
			return "ALTER TABLE " + ObjectName(adapter.TableName) + " RENAME COLUMN " + ObjectName(oldFieldName) + " TO " + ObjectName(newFieldName);
		}

		/// <summary>
		/// Drops the columns no adapter of the table maps, adds the missing ones and modifies those
		/// whose type or nullability differ (nulls get the default first); indexed or unique columns
		/// without an index get one.
		/// </summary>
		protected override IEnumerable<string> CreateTableUpdateBatch(TableAdapter adapter, Result result) {
			var batch = new List<string>();
			// The statements are only collected here, and existing structure is read now, before
			// any of them runs.
			string table = ObjectName(adapter.TableName);
			List<DbFieldInfo> existing = DbFieldInfo.Load(this, adapter.TableName);
			FieldDef[] target = adapter.CreatableFields;
			var strcmp = StringComparer.InvariantCultureIgnoreCase;
			// Columns mapped by other adapters of the same physical table, compared
			// case-insensitively via TableKey, are excluded from dropping.
			var mappedElsewhere = new HashSet<string>(Factory.RegisteredAdapters
				.Where(a => a != adapter && strcmp.Equals(TableKey(a.TableName), TableKey(adapter.TableName)))
				.SelectMany(a => a.CreatableFields).Select(f => f.DbName), strcmp);

			// Drops are queued before adds and modifies.
			foreach (DbFieldInfo col in existing.Where(c => !mappedElsewhere.Contains(c.ColumnName) && !target.Any(f => strcmp.Equals(f.DbName, c.ColumnName)))) {
				result.AddInfo(string.Format(Strings.TableFieldRemoving, col.ColumnName, adapter.TableName));
				batch.Add("ALTER TABLE " + table + " DROP COLUMN " + ObjectName(col.ColumnName));
			}
			foreach (FieldDef field in target) {
				DbFieldInfo col = existing.FirstOrDefault(c => strcmp.Equals(c.ColumnName, field.DbName));
				if (col == null) {
					result.AddInfo(string.Format(Strings.TableFieldAdding, field.DbName, adapter.TableName));
					batch.Add("ALTER TABLE " + table + " ADD COLUMN " + CreateField(adapter, field));
				}
				else if (!col.Match(field, ColumnType(field))) {
					result.AddInfo(string.Format(Strings.TableFieldUpdating, field.DbName, adapter.TableName));
					// When a nullable column becomes NOT NULL, its nulls are updated first;
					// otherwise MODIFY would fail on existing null rows.
					if (col.IsNullable && !field.IsNullable)
						batch.Add(CreateUpdateNullValueQuery(adapter, field));
					batch.Add("ALTER TABLE " + table + " MODIFY COLUMN " + CreateField(adapter, field));
				}
				// A new column always gets its index. An existing one gets it only if no
				// non-primary index covers it. Identity columns are skipped because their primary
				// key already indexes them.
				if ((field.IsIndexed || field.IsUnique) && !field.IsIdentity && (col == null || !GetFieldIndexes(adapter, field.DbName).Any()))
					batch.Add(CreateIndexQuery(adapter, field));
			}
			return batch;
		}

		protected override IEnumerable<string> GetFieldIndexes(TableAdapter adapter, string columnName) {
			// Excluding PRIMARY means a primary key does not count as an index for the column.
			const string query = "SELECT DISTINCT INDEX_NAME FROM information_schema.STATISTICS WHERE TABLE_SCHEMA = DATABASE() " +
								 "AND TABLE_NAME = @t AND COLUMN_NAME = @c AND INDEX_NAME <> 'PRIMARY'";
			var list = new List<string>();
			using (WormConnection connection = GetConnection(null))
			using (DbCommand command = CreateCommand(connection, query))
			{
				command.Parameters.Add(CreateParameter(Param("t", TableKey(adapter.TableName))));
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
			// Both static Provider fields are shared per type, so they must point at this instance
			// before Load runs.
			DbObject<DbTableInfo>.Provider = DbObject<DbFieldInfo>.Provider = this;
			return DbObject<DbTableInfo>.All().Load();
		}

		public override bool SchemaExists(TableAdapter adapter) {
			// Schemas are name prefixes, so there is nothing to create.
			return true;
		}

		public override Result CreateSchema(TableAdapter adapter) {
			return new Result();
		}

		/// <summary>Moves the adapter's table from another schema (another name prefix) when only the old one exists.</summary>
		public override Result TransferFromSchema(string currentSchema, TableAdapter adapter) {
			var result = new Result();
			// Without a schema the bare adapter name is used. Otherwise "Old.Item" is looked up
			// via TableKey as Old_Item.
			string current = string.IsNullOrEmpty(currentSchema) ? adapter.Name : currentSchema + "." + adapter.Name;
			// The rename happens only when the old table exists and the new one does not, so a
			// table already present under both names is left as is.
			if (TableExists(current) && !TableExists(adapter))
				ExecuteBatch(new[] { RenameTableQuery(adapter, current) }, result);
			return result;
		}

		public override bool TableExists(TableAdapter adapter) {
			return TableExists(adapter.TableName);
		}

		public override bool TableExists(string tableName) {
			// For example, "Manufacture.Item" is looked up as TABLE_NAME 'Manufacture_Item' in the
			// connection's current database.
			return Convert.ToInt32(ExecuteScalar("SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @t",
				new[] { Param("t", TableKey(tableName)) })) > 0;
		}

		public override bool FieldExists(TableAdapter adapter, string fieldDbName) {
			return Convert.ToInt32(ExecuteScalar("SELECT COUNT(*) FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @t AND COLUMN_NAME = @c",
				new[] { Param("t", TableKey(adapter.TableName)), Param("c", fieldDbName) })) > 0;
		}

		#endregion

		#region Database

		public override bool DatabaseExists() {
			using (WormConnection connection = GetMasterConnection())
			using (DbCommand command = CreateCommand(connection, "SELECT COUNT(*) FROM information_schema.SCHEMATA WHERE SCHEMA_NAME = @d")) {
				// The master connection is used here because the target database may not exist
				// yet.
				command.Parameters.Add(CreateParameter(Param("d", ConnectParams.Database)));
				return Convert.ToInt32(command.ExecuteScalar()) > 0;
			}
		}

		protected override void CreateDatabaseInternal() {
			using (WormConnection connection = GetMasterConnection())
			using (DbCommand command = CreateCommand(connection, "CREATE DATABASE " + ObjectName(ConnectParams.Database) + " CHARACTER SET utf8mb4"))
				command.ExecuteNonQuery();
		}

		protected override void DropDatabaseInternal() {
			using (WormConnection connection = GetMasterConnection())
			using (DbCommand command = CreateCommand(connection, "DROP DATABASE " + ObjectName(ConnectParams.Database)))
				command.ExecuteNonQuery();
		}

		public override Result CopyDatabaseTo(DbProvider target) {
			return CopyTablesTo(target);
		}

		public override Result CopyTable([NotNull] ITableInfo tableInfo, DbProvider targetProvider) {
			return CopyTableRows(tableInfo, targetProvider);
		}

		/// <summary>A text or binary column without a size, or longer than a varchar holds, is made longtext / longblob.</summary>
		protected override string CopyColumnType(IFieldInfo column) =>
			(column.DataType == DbType.String || column.DataType == DbType.Binary) && (column.Size <= 0 || column.Size > MaxVarcharLength)
				? (column.DataType == DbType.String ? "longtext" : "longblob") : base.CopyColumnType(column);

		#endregion

		#region Schema info classes

		/// <summary>
		/// The select is wrapped in a derived table so the {1} and {0} placeholders apply over the
		/// aliased columns. Only base tables are listed, not views, and every row carries Id 1.
		/// </summary>
		[DbTable(TableFlags.VolatileCache, Schema = "")]
		[DbCustomQuery(QueryType.Manual, "SELECT * FROM (SELECT 1 AS Id, TABLE_NAME AS Name FROM information_schema.TABLES " +
										 "WHERE TABLE_SCHEMA = DATABASE() AND TABLE_TYPE = 'BASE TABLE') t{1} {0}")]
		public class DbTableInfo : DbObject<DbTableInfo>, ITableInfo {
			[DbField]
			public string Name { get; set; }

			/// <summary>
			/// Each access queries information_schema again.
			/// </summary>
			public IEnumerable<IFieldInfo> Columns => DbFieldInfo.Load((MySqlProvider)Provider, Name);
		}

		/// <summary>
		/// Size comes from the character length, else the numeric precision, else 0. IsNullable is
		/// the comparison IS_NULLABLE = 'YES'.
		/// </summary>
		[DbTable(TableFlags.VolatileCache, Schema = "")]
		[DbCustomQuery(QueryType.Manual, "SELECT * FROM (SELECT 1 AS Id, TABLE_NAME AS TableName, COLUMN_NAME AS Name, DATA_TYPE AS DataType, " +
										 "COLUMN_TYPE AS ColumnType, CAST(IFNULL(CHARACTER_MAXIMUM_LENGTH, IFNULL(NUMERIC_PRECISION, 0)) AS SIGNED) AS Size, " +
										 "CAST(IFNULL(NUMERIC_SCALE, 0) AS SIGNED) AS Scale, IS_NULLABLE = 'YES' AS IsNullable, ORDINAL_POSITION AS Position " +
										 "FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE()) c{1} {0}")]
		public class DbFieldInfo : DbObject<DbFieldInfo>, IFieldInfo {
			[DbField] internal string TableName;
			[DbField("Name")] private string _columnName;
			[DbField("DataType")] private string _dataType;
			[DbField("ColumnType")] private string _columnType;
			[DbField("Size")] private long _size;
			[DbField("Scale")] private int _scale;
			[DbField("IsNullable")] private bool _isNullable;
			[DbField("Position")] private int _position;

			public string ColumnName => _columnName;
			public bool IsNullable => _isNullable;
			/// <summary>
			/// For example, longtext reports a length of 4294967295, which clamps to int.MaxValue.
			/// </summary>
			public int Size => (int)Math.Min(_size, int.MaxValue);
			public int Scale => _scale;

			public DbType DataType {
				get {
					// Unsigned integers are told apart by COLUMN_TYPE, tinyint(1) reads as Boolean
					// and char(36) as Guid. Every other type, text types included, reads as
					// String.
					switch (_dataType) {
						case "int": return _columnType.Contains("unsigned") ? DbType.UInt32 : DbType.Int32;
						case "smallint": return _columnType.Contains("unsigned") ? DbType.UInt16 : DbType.Int16;
						case "bigint": return _columnType.Contains("unsigned") ? DbType.UInt64 : DbType.Int64;
						case "tinyint": return _columnType.StartsWith("tinyint(1)") ? DbType.Boolean : DbType.Byte;
						case "float": return DbType.Single;
						case "double": return DbType.Double;
						case "decimal": return DbType.Decimal;
						case "date": return DbType.Date;
						case "datetime":
						case "timestamp": return DbType.DateTime;
						case "char" when _size == 36: return DbType.Guid;
						case "binary":
						case "varbinary":
						case "blob":
						case "longblob": return DbType.Binary;
						default: return DbType.String;
					}
				}
			}

			/// <summary>Same type (integer display widths aside) and nullability.</summary>
			public bool Match(FieldDef field, string columnType) {
				// Display widths are stripped, so "int(11)" becomes "int" and "bigint(20)
				// unsigned" becomes "bigint unsigned", while tinyint(1) keeps its width. The
				// comparison is exact, and identity fields skip the nullability check since
				// CreateField always makes them NOT NULL.
				string actual = _columnType.StartsWith("tinyint(1)") ? _columnType : Regex.Replace(_columnType, @"^((?:tiny|small|medium|big)?int)\(\d+\)", "$1");
				return actual == columnType && (field.IsIdentity || IsNullable == field.IsNullable);
			}

			public static List<DbFieldInfo> Load(MySqlProvider provider, string tableName) {
				DbObject<DbFieldInfo>.Provider = provider;
				string key = TableKey(tableName);
				// The rows are filtered by the prefixed physical name and ordered by
				// ORDINAL_POSITION, so columns come back in table order.
				return Where(f => f.TableName == key).OrderBy(f => f._position).Load();
			}
		}

		#endregion
	}
}
