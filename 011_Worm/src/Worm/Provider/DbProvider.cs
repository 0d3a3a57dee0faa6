using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Transactions;
using Worm.Core;
using Worm.Resource;

namespace Worm.Provider {
	/// <summary>
	/// A database dialect and connection: the template that concrete providers fill (types, names,
	/// DDL, parameters), and the shared work of creating and updating tables and running queries.
	/// </summary>
	public abstract class DbProvider {
		public static readonly DateTime DefaultNotNullDbDateTime = new DateTime(1900, 1, 1);

		/// <summary>Seconds a transaction from CreateTransactionScope may last.</summary>
		public static int TransactionTimeout { get; set; } = 60;

		private Dictionary<Type, DbTypeProperties> _supportedTypes;

		public ConnectParams ConnectParams { get; protected set; }
		public int CommandTimeout { get; set; } = 30;

		/// <summary>Whether object saves run in a transaction.</summary>
		public bool UseTransactions { get; set; }

		/// <summary>The name DbCustomQuery attributes use for this provider (MySql, MsSql, Pervasive).</summary>
		public string Name => GetType().Name.Replace("Provider", "");

		protected DbProvider() {
			ConnectParams = CreateConnectParams();
		}

		protected DbProvider(string server, string database, string user, string password) : this() {
			ConnectParams.Server = server;
			ConnectParams.Database = database;
			ConnectParams.User = user;
			ConnectParams.Password = password;
		}

		#region Types

		protected abstract Dictionary<Type, DbTypeProperties> CreateSupportedTypes();

		/// <summary>The storage of a member type; enums use the entry for Enum.</summary>
		public DbTypeProperties GetDbType(Type type) => GetTypeProperties(type);

		public DbTypeProperties GetTypeProperties(Type type) {
			_supportedTypes = _supportedTypes ?? CreateSupportedTypes();
			Type baseType = Nullable.GetUnderlyingType(type) ?? type;
			if (baseType.IsEnum)
				type = typeof(Enum);
			if (_supportedTypes.TryGetValue(type, out DbTypeProperties prop) || _supportedTypes.TryGetValue(baseType, out prop))
				return prop;
			throw new NotSupportedException(GetType().Name + ": " + type.FullName);
		}

		#endregion

		#region Structure and connection

		public abstract IEnumerable<string> GetServers();
		public abstract IEnumerable<string> GetDatabases();
		public abstract string DbNowFunction { get; }
		public virtual string IsNullFunction => "ISNULL";

		public DateTime DbNow => Convert.ToDateTime(ExecuteScalar("SELECT " + DbNowFunction), CultureInfo.InvariantCulture);

		public abstract ConnectParams CreateConnectParams();
		protected abstract ConnectParams CreateMasterConnectParams();
		protected abstract DbConnection CreateUnderlyingConnection(ConnectParams connectParams);
		public abstract DbProvider CreateProvider(ConnectParams connectParams);

		/// <summary>
		/// An open connection to the given place, or to this provider's database when null. Inside a
		/// transaction scope every call gets the scope's one connection, so the transaction stays local.
		/// </summary>
		public WormConnection GetConnection(ConnectParams connectParams) {
			Transaction transaction = Transaction.Current;
			if (connectParams != null || transaction == null)
				return new WormConnection(CreateUnderlyingConnection(connectParams ?? ConnectParams));
			var key = (transaction, ConnectParams.ConnectionString);
			lock (_transactionConnections) {
				if (!_transactionConnections.TryGetValue(key, out DbConnection connection)) {
					connection = CreateUnderlyingConnection(ConnectParams);
					_transactionConnections.Add(key, connection);
					transaction.TransactionCompleted += (s, e) => {
						lock (_transactionConnections)
							_transactionConnections.Remove(key);
						connection.Dispose();
					};
				}
				return new WormConnection(connection, false);
			}
		}

		// Per transaction and database, shared by the providers of that database.
		private static readonly Dictionary<(Transaction, string), DbConnection> _transactionConnections = new Dictionary<(Transaction, string), DbConnection>();

		public Result CheckConnection() {
			try {
				using (GetConnection(null)) { }
				return new Result();
			}
			catch (Exception ex) {
				return new Result().AddError(ex);
			}
		}

		/// <summary>A connection to the server without a database (for creating and listing databases).</summary>
		protected WormConnection GetMasterConnection() {
			ConnectParams master = CreateMasterConnectParams();
			master.Server = ConnectParams.Server;
			master.User = ConnectParams.User;
			master.Password = ConnectParams.Password;
			return GetConnection(master);
		}

		#endregion

		#region Commands

		public abstract DbCommand CreateCommand(WormConnection connection, string query);
		public abstract DbParameter CreateParameter([NotNull] FieldDef field, object value);
		public abstract DbParameter CreateParameter(KeyValuePair<string, TypedValue> parameter);
		public abstract DbDataAdapter GetDataAdapter(DbCommand command);
		public abstract string ObjectName(string name);
		public abstract string StripObjectName(string name);

		public virtual string ParameterName(string name) => ParameterPrefix + name;
		public virtual char ParameterPrefix => '@';

		public DbCommand CreateCommand(WormConnection connection, string query, IEnumerable<DbParameter> parameters) {
			DbCommand command = CreateCommand(connection, query);
			foreach (DbParameter p in parameters)
				command.Parameters.Add(p);
			return command;
		}

		public IEnumerable<DbParameter> CreateParameters(IEnumerable<FieldDef> fields, object dbObject) {
			return fields.Select(f => CreateParameter(f, f.GetDbValue(dbObject))).ToList();
		}

		private DbCommand CreateCommand(WormConnection connection, string query, IEnumerable<KeyValuePair<string, TypedValue>> parameters) {
			return CreateCommand(connection, query, (parameters ?? Enumerable.Empty<KeyValuePair<string, TypedValue>>()).Select(CreateParameter));
		}

		public int ExecuteNonQuery(string query, IEnumerable<KeyValuePair<string, TypedValue>> parameters = null) {
			using (WormConnection connection = GetConnection(null))
			using (DbCommand command = CreateCommand(connection, query, parameters))
				return command.ExecuteNonQuery();
		}

		public object ExecuteScalar(string query, IEnumerable<KeyValuePair<string, TypedValue>> parameters = null) {
			using (WormConnection connection = GetConnection(null))
			using (DbCommand command = CreateCommand(connection, query, parameters)) {
				object value = command.ExecuteScalar();
				return value is DBNull ? null : value;
			}
		}

		/// <summary>Runs the queries one by one (in one transaction when asked), stopping at the first error, which goes to the result.</summary>
		public Result ExecuteBatch(IEnumerable<string> queries, Result result, bool inTransaction = false) {
			try {
				using (TransactionScope scope = inTransaction ? CreateTransactionScope() : null) {
					foreach (string query in queries.Where(q => !string.IsNullOrWhiteSpace(q)))
						ExecuteNonQuery(query);
					scope?.Complete();
				}
			}
			catch (Exception ex) {
				result.AddError(ex);
			}
			return result;
		}

		public TransactionScope CreateTransactionScope(TransactionScopeOption option = TransactionScopeOption.Required,
			System.Transactions.IsolationLevel isolationLevel = System.Transactions.IsolationLevel.ReadCommitted) {
			// A scope that joins the ambient transaction must ask for that transaction's isolation level.
			if (option == TransactionScopeOption.Required && Transaction.Current != null)
				isolationLevel = Transaction.Current.IsolationLevel;
			return new TransactionScope(option, new TransactionOptions {
				IsolationLevel = isolationLevel,
				Timeout = TimeSpan.FromSeconds(TransactionTimeout)
			});
		}

		/// <summary>A value written as an SQL literal.</summary>
		public virtual string FormatValue(object value) {
			switch (value) {
				case null:
				case DBNull _:
					return "NULL";
				case string s:
					return "'" + s.Replace("'", "''") + "'";
				case bool b:
					return b ? "1" : "0";
				case DateTime d:
					return "'" + d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
				case Enum e:
					return Convert.ToInt64(e, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
				case TimeSpan t:
					return t.Ticks.ToString(CultureInfo.InvariantCulture);
				case Guid g:
					return "'" + g + "'";
				case byte[] bytes:
					return "0x" + BitConverter.ToString(bytes).Replace("-", "");
				case IFormattable f:
					return f.ToString(null, CultureInfo.InvariantCulture);
				default:
					return "'" + value.ToString().Replace("'", "''") + "'";
			}
		}

		#endregion

		#region Tables

		protected abstract string RenameTableQuery(TableAdapter adapter, string currentTableName);
		protected abstract string RenameFieldQuery(TableAdapter adapter, string oldFieldName, string newFieldName);
		protected abstract string CreateTableQuery(TableAdapter adapter);
		protected abstract IEnumerable<string> CreateTableUpdateBatch(TableAdapter adapter, Result result);
		protected abstract IEnumerable<string> GetFieldIndexes(TableAdapter adapter, string columnName);
		public abstract IEnumerable<string> GetTables();
		public abstract IEnumerable<ITableInfo> GetTablesInfo();
		public abstract bool SchemaExists(TableAdapter adapter);
		public abstract Result CreateSchema(TableAdapter adapter);
		public abstract Result TransferFromSchema(string currentSchema, TableAdapter adapter);
		public abstract bool TableExists(TableAdapter adapter);
		public abstract bool TableExists(string tableName);
		public abstract bool FieldExists(TableAdapter adapter, string fieldDbName);

		protected virtual string CreateFieldConstraint(TableAdapter adapter, FieldDef field) {
			return " DEFAULT " + FormatValue(field.ConvertedDefaultValue);
		}

		protected virtual string CreateIndexQuery(TableAdapter adapter, FieldDef field) {
			return string.Format("CREATE {0}INDEX {1} ON {2}({3})", field.IsUnique ? "UNIQUE " : "",
				ObjectName("IX_" + adapter.Name + "_" + field.DbName), ObjectName(adapter.TableName), ObjectName(field.DbName));
		}

		protected virtual string DropIndexQuery(TableAdapter adapter, string indexName) {
			return "DROP INDEX " + ObjectName(indexName) + " ON " + ObjectName(adapter.TableName);
		}

		protected IEnumerable<string> CreateDropIndexesQuery(TableAdapter adapter, string columnName) {
			return GetFieldIndexes(adapter, columnName).Select(ix => DropIndexQuery(adapter, ix)).ToList();
		}

		protected string CreateUpdateNullValueQuery(TableAdapter adapter, FieldDef field) {
			return "UPDATE " + ObjectName(adapter.TableName) + " SET " + ObjectName(field.DbName) + " = " +
				   FormatValue(field.ConvertedDefaultValue) + " WHERE " + ObjectName(field.DbName) + " IS NULL";
		}

		/// <summary>Appends (size) for text and binary, (precision,scale) for decimals; long text has none.</summary>
		protected void FormatSizeAndScale(FieldDef field, StringBuilder sb) {
			DbType type = (DbType)field.DbTypeProp.DbType;
			if ((type == DbType.String || type == DbType.Binary) && field.Size > 0 && field.Size < int.MaxValue)
				sb.Append('(').Append(field.Size).Append(')');
			else if (type == DbType.Decimal)
				sb.Append('(').Append(field.Size).Append(',').Append(field.Scale).Append(')');
		}

		/// <summary>The statements that create the table, or bring an existing one to the mapping (notes go to the result).</summary>
		public List<string> GetTableUpdateBatch(TableAdapter adapter, Result result) {
			if (adapter.CreatableFields.Length == 0)
				return new List<string>();
			if (TableExists(adapter))
				return CreateTableUpdateBatch(adapter, result).ToList();
			var batch = new List<string> { CreateTableQuery(adapter) };
			batch.AddRange(adapter.CreatableFields.Where(f => (f.IsIndexed || f.IsUnique) && !f.IsIdentity).Select(f => CreateIndexQuery(adapter, f)));
			return batch;
		}

		/// <summary>Creates the table (its schema too) when missing, else brings its columns to the mapping.</summary>
		public Result UpdateTable(TableAdapter adapter) {
			var result = new Result();
			try {
				bool create = adapter.CreatableFields.Length > 0 && !TableExists(adapter);
				if (create && !SchemaExists(adapter))
					result.Append(CreateSchema(adapter));
				ExecuteBatch(GetTableUpdateBatch(adapter, result), result);
				if (create && result.Succeed)
					result.AddInfo(string.Format(Strings.TableCreated, adapter.TableName));
			}
			catch (Exception ex) {
				result.AddError(ex);
			}
			return result;
		}

		/// <summary>Whether the table exists and needs no change for the mapping.</summary>
		public bool IsTableUpToDate(TableAdapter adapter) {
			return adapter.CreatableFields.Length == 0 || TableExists(adapter) && !CreateTableUpdateBatch(adapter, new Result()).Any();
		}

		/// <summary>Renames the table from a former name (in the table's schema) when only that one exists.</summary>
		public Result RenameTable(TableAdapter adapter, string currentTableName) {
			var result = new Result();
			string current = string.IsNullOrEmpty(adapter.TableSchema) ? currentTableName : adapter.TableSchema + "." + currentTableName;
			if (TableExists(current) && !TableExists(adapter))
				ExecuteBatch(new[] { RenameTableQuery(adapter, current) }, result);
			return result;
		}

		/// <summary>Renames a column from a former name when only that one exists.</summary>
		public Result RenameField(TableAdapter adapter, string oldFieldName, string newFieldName) {
			var result = new Result();
			if (FieldExists(adapter, oldFieldName) && !FieldExists(adapter, newFieldName))
				ExecuteBatch(new[] { RenameFieldQuery(adapter, oldFieldName, newFieldName) }, result);
			return result;
		}

		public Result DropTable(string tableName) {
			return ExecuteBatch(new[] { "DROP TABLE " + ObjectName(tableName) }, new Result());
		}

		protected void DropTables() {
			foreach (string table in GetTables().ToList())
				DropTable(table);
		}

		#endregion

		#region Database

		public abstract bool DatabaseExists();
		protected abstract void CreateDatabaseInternal();
		protected abstract void DropDatabaseInternal();
		public abstract Result CopyDatabaseTo(DbProvider target);
		public abstract Result CopyTable([NotNull] ITableInfo tableInfo, DbProvider targetProvider);

		/// <summary>Copies every table's rows to the target (see CopyTableRows).</summary>
		protected Result CopyTablesTo(DbProvider target) {
			var result = new Result();
			foreach (ITableInfo table in GetTablesInfo().ToList())
				result.Append(CopyTable(table, target));
			return result;
		}

		/// <summary>
		/// Makes the same-named table of the target anew from the table's own columns (name, type, size, scale,
		/// nullability; an existing one is dropped), as PervasiveProvider.CopyTable does, and copies the rows into it.
		/// </summary>
		protected Result CopyTableRows(ITableInfo tableInfo, DbProvider target) {
			var result = new Result();
			try {
				IFieldInfo[] fields = tableInfo.Columns.ToArray();
				if (target.TableExists(tableInfo.Name))
					target.ExecuteNonQuery("DROP TABLE " + target.ObjectName(tableInfo.Name));
				target.ExecuteNonQuery("CREATE TABLE " + target.ObjectName(tableInfo.Name) + " (" + string.Join(", ", fields.Select(f =>
					target.ObjectName(f.ColumnName) + " " + target.CopyColumnType(f) + (f.IsNullable ? " NULL" : " NOT NULL"))) + ")");
				string[] columns = fields.Select(c => c.ColumnName).ToArray();
				string insert = "INSERT INTO " + target.ObjectName(tableInfo.Name) + " (" + string.Join(", ", columns.Select(target.ObjectName)) +
								") VALUES (" + string.Join(", ", columns.Select((c, i) => target.ParameterName("p" + i))) + ")";
				int rows = 0;
				using (WormConnection connection = GetConnection(null))
				using (DbCommand command = CreateCommand(connection, "SELECT " + string.Join(", ", columns.Select(ObjectName)) + " FROM " + ObjectName(tableInfo.Name)))
				using (DbDataReader reader = command.ExecuteReader())
					while (reader.Read()) {
						target.ExecuteNonQuery(insert, columns.Select((c, i) => new KeyValuePair<string, TypedValue>("p" + i,
							new TypedValue(reader.GetFieldType(i), reader.IsDBNull(i) ? null : reader.GetValue(i)))).ToList());
						rows++;
					}
				result.AddInfo(tableInfo.Name + ": " + rows);
			}
			catch (Exception ex) {
				result.AddError(tableInfo.Name, ex.Message);
			}
			return result;
		}

		/// <summary>The type a column of another database's table is made with here: the type its DbType is stored in, with the column's size and scale.</summary>
		protected virtual string CopyColumnType(IFieldInfo column) {
			_supportedTypes = _supportedTypes ?? CreateSupportedTypes();
			DbType type = column.DataType == DbType.Date ? DbType.DateTime : column.DataType;
			string sqlType = _supportedTypes.Values.FirstOrDefault(p => p.DbType == (int)type)?.SqlType ?? throw new NotSupportedException(GetType().Name + ": " + type);
			if (type == DbType.String || type == DbType.Binary)
				return sqlType + "(" + column.Size + ")";
			return type == DbType.Decimal ? sqlType + "(" + column.Size + "," + column.Scale + ")" : sqlType;
		}

		public Result CreateDatabase() {
			try {
				CreateDatabaseInternal();
				return new Result();
			}
			catch (Exception ex) {
				return new Result().AddError(ex);
			}
		}

		/// <summary>Creates the database, first dropping an existing one when overwrite is set.</summary>
		public Result CreateDatabase(bool overwrite) {
			if (overwrite && DatabaseExists()) {
				Result dropped = DropDatabase();
				if (dropped.Fail)
					return dropped;
			}
			return CreateDatabase();
		}

		public Result DropDatabase() {
			try {
				DropDatabaseInternal();
				return new Result();
			}
			catch (Exception ex) {
				return new Result().AddError(ex);
			}
		}

		#endregion

		#region Objects

		protected abstract string SelectIdentityQuery(TableAdapter adapter);

		/// <summary>Inserts the row and sets the object's identity from the same batch.</summary>
		protected virtual void InsertDbObject<TObj>(TObj dbObject, Result result) where TObj : IDbObject {
			TableAdapter adapter = dbObject.GetAdapter();
			using (WormConnection connection = GetConnection(null))
			using (DbCommand command = CreateCommand(connection, adapter.InsertQuery + "; " + SelectIdentityQuery(adapter),
					   CreateParameters(adapter.InsertableFields, dbObject))) {
				object id = command.ExecuteScalar();
				if (id == null || id is DBNull || Convert.ToInt64(id, CultureInfo.InvariantCulture) <= 0)
					result.AddError("Inserting DbObject failed");
				else
					adapter.IdentityField.SetConvertValue(dbObject, id);
			}
		}

		internal void Insert(IDbObject dbObject, Result result) => InsertDbObject(dbObject, result);

		internal void Update(IDbObject dbObject, Result result) {
			TableAdapter adapter = dbObject.GetAdapter();
			using (WormConnection connection = GetConnection(null))
			using (DbCommand command = CreateCommand(connection, adapter.UpdateQuery,
					   CreateParameters(adapter.UpdatableFields.Concat(new[] { adapter.IdentityField }), dbObject))) {
				if (command.ExecuteNonQuery() == 0)
					result.AddError(string.Format(Strings.ObjectNotFound, adapter.TableName, dbObject.Id));
			}
		}

		internal void Delete(IDbObject dbObject, Result result) {
			TableAdapter adapter = dbObject.GetAdapter();
			using (WormConnection connection = GetConnection(null))
			using (DbCommand command = CreateCommand(connection, adapter.DeleteQuery, CreateParameters(new[] { adapter.IdentityField }, dbObject)))
				command.ExecuteNonQuery();
		}

		/// <summary>The row limit clause: TOP n after SELECT, or at the end when LimitAtEnd.</summary>
		public virtual string TopClause(int top) => "TOP " + top;
		public virtual bool LimitAtEnd => false;

		/// <summary>
		/// A SELECT of the columns over the adapter's table or custom query; where and orderBy are
		/// SQL without their keywords, and may be null.
		/// </summary>
		public string SelectQuery(TableAdapter adapter, string columns, string where, string orderBy, int? top) {
			string whereClause = string.IsNullOrEmpty(where) ? "" : " WHERE " + where;
			string order = string.IsNullOrEmpty(orderBy) ? "" : " ORDER BY " + orderBy;
			string limit = top.HasValue ? TopClause(top.Value) : "";
			string custom = adapter.CustomQuery;
			string source = ObjectName(adapter.TableName);
			if (custom != null) {
				// A custom query takes the limit and the condition itself; other columns or an order wrap it.
				bool wrap = columns != "*" || order.Length > 0;
				string query = string.Format(custom, wrap ? "" : limit, whereClause);
				if (!wrap)
					return query;
				source = "(" + query + ") q";
				whereClause = "";
			}
			return LimitAtEnd || limit.Length == 0
				? "SELECT " + columns + " FROM " + source + whereClause + order + (limit.Length > 0 ? " " + limit : "")
				: "SELECT " + limit + " " + columns + " FROM " + source + whereClause + order;
		}

		/// <summary>Reads the objects a query returns; columns the query lacks keep their defaults.</summary>
		public List<TObj> Load<TObj>(TableAdapter adapter, string query, IEnumerable<KeyValuePair<string, TypedValue>> parameters) where TObj : IDbObject {
			var list = new List<TObj>();
			var columns = new List<KeyValuePair<int, FieldDef>>();
			var rows = new List<object[]>();
			using (WormConnection connection = GetConnection(null))
			using (DbCommand command = CreateCommand(connection, query, parameters))
			using (DbDataReader reader = command.ExecuteReader()) {
				for (int i = 0; i < reader.FieldCount; i++) {
					FieldDef field = adapter.GetFieldDefByDbName(reader.GetName(i));
					if (field != null && field.CanWrite)
						columns.Add(new KeyValuePair<int, FieldDef>(i, field));
				}
				while (reader.Read()) {
					var values = new object[reader.FieldCount];
					reader.GetValues(values);
					rows.Add(values);
				}
			}
			// The objects are built once the reader is closed: building one may read the database, and inside a
			// transaction scope every read shares this connection.
			foreach (object[] values in rows) {
				var obj = (TObj)adapter.CreateObject();
				foreach (var c in columns)
					c.Value.SetConvertValue(obj, values[c.Key]);
				(obj as DbObject)?.MarkLoaded();
				list.Add(obj);
			}
			return list;
		}

		#endregion
	}
}
