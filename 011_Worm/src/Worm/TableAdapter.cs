using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Worm.Provider;

namespace Worm {
	/// <summary>The mapping of one class to its table, and the table's queries, creation and change notices.</summary>
	public abstract class TableAdapter {
		private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private readonly DbTableAttribute _table;
		private readonly DbCustomQueryAttribute[] _customQueries;
		private readonly Dictionary<string, FieldDef> _byClrName = new Dictionary<string, FieldDef>();
		private DbProvider _provider;
		private string _tableSchema;
		private readonly string _inheritedSchema;
		private bool _schemaSet;
		private string _prefilter;

		public Type ObjectType { get; }
		public string Name { get; private set; }
		public FieldDef[] Fields { get; }
		public FieldDef IdentityField { get; }
		public string Filter { get; set; }
		public ObjectCache Cache { get; } = new ObjectCache();
		public event ObjectChangedEventHandler ObjectChanged;
		/// <summary>Raised before an object of the class is inserted, updated or deleted; an error in the result stops it.</summary>
		public event EventHandler<ObjectChangingEventArgs> ObjectChanging;

		protected TableAdapter(Type objectType) {
			ObjectType = objectType;
			_table = objectType.GetCustomAttribute<DbTableAttribute>(true) ?? new DbTableAttribute();
			_customQueries = objectType.GetCustomAttributes<DbCustomQueryAttribute>(true).ToArray();
			Name = _table.Name ?? objectType.Name;
			// A class that names no schema keeps the one its mapped base class names.
			for (Type t = objectType; t != null && _inheritedSchema == null; t = t.BaseType)
				_inheritedSchema = t.GetCustomAttribute<DbTableAttribute>(false)?.Schema;
			var levels = new List<List<FieldDef>>();
			var dbNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType) {
				var level = new List<FieldDef>();
				foreach (MemberInfo m in t.GetFields(Members).Cast<MemberInfo>().Concat(t.GetProperties(Members))) {
					if (m is PropertyInfo p && p.GetIndexParameters().Length > 0 || _byClrName.ContainsKey(m.Name))
						continue;
					var attr = (DbFieldAttribute)Attribute.GetCustomAttribute(m, typeof(DbFieldAttribute), true);
					if (attr == null)
						continue;
					var field = new FieldDef(this, m, attr);
					_byClrName[m.Name] = field;
					if (dbNames.Add(field.DbName))
						level.Add(field);
				}
				levels.Insert(0, level);
			}
			Fields = levels.SelectMany(l => l).OrderBy(f => f.IsIdentity ? 0 : 1).ToArray();
			IdentityField = Fields.FirstOrDefault(f => f.IsIdentity);
			for (Type t = objectType; t != null; t = t.BaseType)
				foreach (PropertyInfo p in t.GetProperties(Members)) {
					var alias = p.GetCustomAttribute<DbFieldAliasAttribute>();
					if (alias != null && !_byClrName.ContainsKey(p.Name) && _byClrName.TryGetValue(alias.FieldName, out FieldDef target))
						_byClrName[p.Name] = target;
				}
		}

		public DbProvider Provider {
			get => _provider ?? Factory.Provider;
			set => _provider = value;
		}

		/// <summary>The table's schema: set here, else DbTable's Schema, else Factory.DefaultSchema.</summary>
		public string TableSchema {
			get => _schemaSet ? _tableSchema : _inheritedSchema ?? Factory.DefaultSchema;
			set {
				_tableSchema = value;
				_schemaSet = true;
			}
		}

		/// <summary>Schema.Name, or Name without a schema.</summary>
		public string TableName => string.IsNullOrEmpty(TableSchema) ? Name : TableSchema + "." + Name;

		public TableFlags Flags => _table.Flags;
		public bool IsReadOnly => (Flags & TableFlags.IsReadOnly) != 0 || CustomQuery != null;
		public bool IsCached => (Flags & TableFlags.IsCached) != 0;

		/// <summary>SQL condition every select and delete of this class keeps to: DbTable's condition, callers may add to it.</summary>
		public string Prefilter {
			get => _prefilter ?? (string.IsNullOrEmpty(_table.Condition) ? "1=1" : _table.Condition);
			set => _prefilter = value;
		}

		/// <summary>The custom SELECT for the current provider, or null when the class reads its own table.</summary>
		public string CustomQuery {
			get {
				string provider = Provider?.Name;
				return (_customQueries.FirstOrDefault(q => q.Provider == provider) ?? _customQueries.FirstOrDefault(q => q.Provider == null))?.Query;
			}
		}

		public FieldDef[] CreatableFields => CustomQuery != null ? new FieldDef[0] : Fields;
		public FieldDef[] InsertableFields => Fields.Where(f => !f.IsIdentity).ToArray();
		public FieldDef[] UpdatableFields => Fields.Where(f => !f.IsIdentity && !f.IsNotUpdated).ToArray();

		public FieldDef GetFieldDefByClrName(string name) {
			return _byClrName.TryGetValue(name, out FieldDef field) ? field : null;
		}

		public FieldDef GetFieldDefByDbName(string dbName) {
			return Fields.FirstOrDefault(f => string.Equals(f.DbName, dbName, StringComparison.OrdinalIgnoreCase));
		}

		private string Table => Provider.ObjectName(TableName);
		private string Param(FieldDef f) => Provider.ParameterName(f.DbName);
		private string IdCondition => Provider.ObjectName(IdentityField.DbName) + " = " + Param(IdentityField);

		public string InsertQuery => "INSERT INTO " + Table + " (" + string.Join(", ", InsertableFields.Select(f => Provider.ObjectName(f.DbName))) +
									 ") VALUES (" + string.Join(", ", InsertableFields.Select(Param)) + ")";

		public string UpdateQuery => "UPDATE " + Table + " SET " + string.Join(", ", UpdatableFields.Select(f => Provider.ObjectName(f.DbName) + " = " + Param(f))) +
									 " WHERE " + IdCondition;

		public string DeleteQuery => "DELETE FROM " + Table + " WHERE " + IdCondition;

		/// <summary>Creates the table, or brings an existing one to the mapping.</summary>
		public Result CreateTable() => Provider.UpdateTable(this);
		public Result UpdateTable() => Provider.UpdateTable(this);
		public bool TableExists() => Provider.TableExists(this);
		public bool IsTableUpToDate() => Provider.IsTableUpToDate(this);
		public string ObjectTypeName => ObjectType.FullName;
		public bool FieldExists(string fieldDbName) => Provider.FieldExists(this, fieldDbName);

		/// <summary>Renames the table from its former name when only the former exists.</summary>
		public Result RenameTableFrom(string currentTableName) => Provider.RenameTable(this, currentTableName);

		public abstract IDbObject CreateObject();
		/// <summary>An empty set of the class's objects.</summary>
		public abstract IDbSet CreateSet();
		internal abstract IDbObject GetObjectById(int id, bool bypassCache);

		/// <summary>Copies every mapped value but the identity from one object to another.</summary>
		public void CopyObject(IDbObject source, IDbObject target) {
			foreach (FieldDef f in Fields.Where(f => !f.IsIdentity && f.CanWrite))
				f.SetValue(target, f.GetValue(source));
		}

		public void OnObjectChanging(OperationType operation, IDbObject dbObject, Result result) {
			ObjectChanging?.Invoke(this, new ObjectChangingEventArgs(operation, dbObject, result));
		}

		public void OnObjectChanged(OperationType operation, IDbObject dbObject) {
			ObjectChanged?.Invoke(this, new ObjectChangedEventArgs(operation, dbObject, dbObject?.Id ?? DbObject.ZeroId, null));
		}

		public void OnObjectChanged(OperationType operation, int id, string workstationId = null) {
			ObjectChanged?.Invoke(this, new ObjectChangedEventArgs(operation, null, id, workstationId));
		}

		public override string ToString() => TableName;
	}
}
