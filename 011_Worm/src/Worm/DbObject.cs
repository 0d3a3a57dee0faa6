using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Transactions;
using Worm.Resource;

namespace Worm {
	/// <summary>
	/// The base of mapped objects: the identity Id, change tracking, Save/Delete with their hooks
	/// (errors go to the Result, nothing is thrown), and the static queries of any mapped type.
	/// </summary>
	public abstract class DbObject : IDbObject, INotifyPropertyChanged {
		public const int ZeroId = 0;
		public static readonly int? NullId = null;

		[DbField("Id", FieldFlags.Identity)]
		private int _id;

		[DbFieldAlias(nameof(_id))]
		public virtual int Id {
			get => _id;
			set => _id = value;
		}

		public virtual bool IsNew => Id <= ZeroId;

		/// <summary>Whether a property was set since the object was loaded or saved.</summary>
		public virtual bool IsChanged { get; protected set; }

		/// <summary>Set while SaveWithoutValidate runs: the object's own checks are skipped.</summary>
		protected bool _suppressValidation;

		/// <summary>Whether the object was deleted (or marked so by SetDeleted).</summary>
		public bool WasDeleted { get; private set; }

		/// <summary>Whether the class's table cannot be written (a read-only or custom-query class).</summary>
		public virtual bool IsReadOnly => GetAdapter().IsReadOnly;

		public event PropertyChangedEventHandler PropertyChanged;

		public abstract TableAdapter GetAdapter();

		public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>Sets the field when the value differs, marks the object changed and notifies (unless the name is null).</summary>
		protected bool Set<TValue>(ref TValue field, TValue value, [CallerMemberName] string propertyName = null) {
			if (EqualityComparer<TValue>.Default.Equals(field, value))
				return false;
			field = value;
			IsChanged = true;
			if (propertyName != null)
				OnPropertyChanged(propertyName);
			return true;
		}

		internal void MarkLoaded() {
			IsChanged = false;
		}

		/// <summary>Drops what the object keeps besides its columns; the base resets change tracking.</summary>
		public virtual void Clear() {
			IsChanged = false;
		}

		#region Hooks

		/// <summary>Checks the Required fields (not those also marked Nullable or Optional): a null or empty text is an error for that property.</summary>
		public virtual Result Validate() {
			var result = new Result();
			foreach (FieldDef field in GetAdapter().Fields) {
				if (!field.IsRequired || (field.Flags & (FieldFlags.Nullable | FieldFlags.Optional)) != 0)
					continue;
				object value = field.GetValue(this);
				if (value == null || value is string s && s.Length == 0)
					result.AddError(field.Name, string.Format(Strings.FieldIsRequired, field.Name));
			}
			return result;
		}

		protected virtual void OnBeforeSave(Result result) { }
		protected virtual void OnAfterSave(Result result) { }
		protected virtual void OnBeforeDelete(Result result) { }
		protected virtual void OnAfterDelete(Result result) { }

		#endregion

		#region Save, delete, load

		public virtual Result Save() => Save(true);

		public Result SaveWithoutValidate() {
			_suppressValidation = true;
			try {
				return Save(false);
			} finally {
				_suppressValidation = false;
			}
		}

		/// <summary>Marks the object deleted, so holders of this instance see it.</summary>
		public void SetDeleted() {
			WasDeleted = true;
			OnPropertyChanged(nameof(WasDeleted));
		}

		private Result Save(bool validate) {
			var result = new Result();
			TableAdapter adapter = GetAdapter();
			try {
				using (TransactionScope scope = adapter.Provider.UseTransactions ? adapter.Provider.CreateTransactionScope() : null) {
					OnBeforeSave(result);
					if (validate && result.Succeed)
						result.Append(Validate());
					bool isNew = IsNew;
					if (result.Succeed)
						adapter.OnObjectChanging(isNew ? OperationType.Insert : OperationType.Update, this, result);
					if (result.Fail)
						return result;
					if (isNew)
						adapter.Provider.Insert(this, result);
					else
						adapter.Provider.Update(this, result);
					if (result.Succeed)
						OnAfterSave(result);
					if (result.Fail)
						return result;
					scope?.Complete();
					IsChanged = false;
					adapter.Cache.Remove(Id);
					adapter.OnObjectChanged(isNew ? OperationType.Insert : OperationType.Update, this);
				}
			}
			catch (Exception ex) {
				result.AddError(ex);
			}
			return result;
		}

		public virtual Result Delete() {
			var result = new Result();
			if (IsNew)
				return result;
			TableAdapter adapter = GetAdapter();
			try {
				using (TransactionScope scope = adapter.Provider.UseTransactions ? adapter.Provider.CreateTransactionScope() : null) {
					OnBeforeDelete(result);
					if (result.Succeed)
						adapter.OnObjectChanging(OperationType.Delete, this, result);
					if (result.Fail)
						return result;
					adapter.Provider.Delete(this, result);
					if (result.Succeed)
						OnAfterDelete(result);
					if (result.Fail)
						return result;
					scope?.Complete();
					WasDeleted = true;
					adapter.Cache.Remove(Id);
					adapter.OnObjectChanged(OperationType.Delete, this);
				}
			}
			catch (Exception ex) {
				result.AddError(ex);
			}
			return result;
		}

		/// <summary>Reads the row with the id into this object.</summary>
		public virtual Result Load(int id, bool bypassCache) {
			var result = new Result();
			try {
				IDbObject source = GetAdapter().GetObjectById(id, bypassCache);
				if (source == null)
					return result.AddError(string.Format(Strings.ObjectNotFound, GetAdapter().TableName, id));
				GetAdapter().CopyObject(source, this);
				Id = source.Id;
				Clear();
			}
			catch (Exception ex) {
				result.AddError(ex);
			}
			return result;
		}

		public Result Load(int id) => Load(id, false);

		/// <summary>Reads the first object the query returns into this object.</summary>
		public virtual Result Load(IDbObjectCommand selector) {
			foreach (IDbObject source in selector)
				return Load(source.Id, true);
			return new Result().AddError(string.Format(Strings.ObjectNotFound, GetAdapter().TableName, ""));
		}

		public virtual Result Reload(bool bypassCache) => Load(Id, bypassCache);

		public Result Reload() => Reload(true);

		#endregion

		#region Static helpers

		/// <summary>Saved objects are equal when of one type with one Id; a new object equals only itself.</summary>
		public override bool Equals(object obj) => ReferenceEquals(this, obj) || obj is DbObject other && !IsNew && other.GetType() == GetType() && other.Id == Id;

		public override int GetHashCode() => IsNew ? RuntimeHelpers.GetHashCode(this) : HashCode.Combine(GetType(), Id);

		public static bool IsNullOrNew(IDbObject dbObject) => dbObject == null || dbObject.IsNew;

		/// <summary>Whether both objects hold equal values in the fields.</summary>
		public static bool FieldsEqual(IDbObject first, IDbObject second, IEnumerable<FieldDef> fields) {
			return fields.All(f => Equals(f.GetValue(first), f.GetValue(second)));
		}

		public static DbObjectSelector<T> Where<T>(Expression<Func<T, bool>> predicate) where T : DbObject<T>, new() => DbObject<T>.Where(predicate);

		public static TOut Get<TOut>(int? id) where TOut : DbObject<TOut>, new() => DbObject<TOut>.Get(id);

		public static TOut GetOrCreate<TOut>(int? id) where TOut : DbObject<TOut>, new() => DbObject<TOut>.GetOrCreate(id);

		public static TOut Get<TOut>(Expression<Func<TOut, bool>> predicate) where TOut : DbObject<TOut>, new() => DbObject<TOut>.Get(predicate);

		public static TOut GetOrCreate<TOut>(Expression<Func<TOut, bool>> predicate) where TOut : DbObject<TOut>, new() => DbObject<TOut>.GetOrCreate(predicate);

		public static DbObjectSelector<T> WhereIn<T>(Expression<Func<T, int>> member, IEnumerable<int> values) where T : DbObject<T>, new() =>
			DbObject<T>.WhereIn(member, values);

		public static DbObjectSelector<T> WhereIn<T, TValue>(Expression<Func<T, TValue>> member, IEnumerable<TValue> values) where T : DbObject<T>, new() =>
			DbObject<T>.WhereIn(member, values);

		#endregion
	}
}
