/*
 * Wraps one mapped field or property with its column name, flags, size and scale, and converts
 * values between member form and database form. GetDbValue reads the member and passes it through
 * ToDbValue, while SetConvertValue runs FromDbValue and then sets the member. Both conversions use
 * the provider's type properties for the member type: its converter, its default size and scale,
 * and a default value that stands in for null in not-null columns.
 */
using System;
using System.Globalization;
using System.Reflection;
using Worm.Core;

namespace Worm {
	/// <summary>One mapped member (field or property) of a class and its column.</summary>
	public class FieldDef {
		private readonly FieldInfo _field;
		private readonly PropertyInfo _property;
		private readonly int _size;
		private readonly int _scale;

		public TableAdapter Adapter { get; }
		public MemberInfo Member { get; }
		public string Name => Member.Name;
		public string ClrName => Member.Name;
		public string DbName { get; }
		public Type Type { get; }
		public FieldFlags Flags { get; }

		public FieldDef(TableAdapter adapter, MemberInfo member, DbFieldAttribute attr) {
			Adapter = adapter;
			Member = member;
			_field = member as FieldInfo;
			_property = member as PropertyInfo;
			Type = _field?.FieldType ?? _property.PropertyType;
			// The column name comes from the attribute, or else from the member name without
			// leading underscores, so "_size" maps to "size".
			DbName = attr.Name ?? member.Name.TrimStart('_');
			Flags = attr.Flags;
			_size = attr.Size;
			_scale = attr.Scale;
		}

		/// <summary>The member type without Nullable&lt;&gt;.</summary>
		public Type BaseType => Nullable.GetUnderlyingType(Type) ?? Type;
		public bool IsIdentity => (Flags & FieldFlags.Identity) != 0;
		public bool IsNullable => (Flags & FieldFlags.Nullable) != 0 || Nullable.GetUnderlyingType(Type) != null;
		public bool IsUnique => (Flags & FieldFlags.Unique) != 0;
		public bool IsIndexed => (Flags & FieldFlags.Indexed) != 0;
		public bool IsRequired => (Flags & FieldFlags.Required) != 0;
		public bool IsNotUpdated => (Flags & FieldFlags.NotUpdate) != 0;
		/// <summary>
		/// A property with no setter, public or private, cannot be written, and SetValue then skips
		/// it without an error.
		/// </summary>
		public bool CanWrite => _field != null || _property.GetSetMethod(true) != null;

		public DbTypeProperties DbTypeProp => Adapter.Provider.GetTypeProperties(Type);

		/// <summary>The declared size, else the provider's default; Clob fields are unlimited.</summary>
		public int Size => (Flags & FieldFlags.Clob) != 0 ? int.MaxValue : _size > 0 ? _size : DbTypeProp.Size;
		/// <summary>
		/// When a size is declared, the attribute's scale is used even if it is 0; otherwise the
		/// provider's scale is used.
		/// </summary>
		public int Scale => _size > 0 ? _scale : DbTypeProp.Scale;

		public object ConvertedDefaultValue => ToDbValue(DbTypeProp.DefaultValue, false);

		public object GetValue(object obj) {
			return _field != null ? _field.GetValue(obj) : _property.GetValue(obj);
		}

		public void SetValue(object obj, object value) {
			if (_field != null)
				_field.SetValue(obj, value);
			else if (CanWrite)
				_property.SetValue(obj, value);
		}

		/// <summary>The member's value as it is written to the database (null for NULL).</summary>
		public object GetDbValue(object obj) {
			return ToDbValue(GetValue(obj), (Flags & FieldFlags.SaveNull) != 0);
		}

		/// <summary>Converts a member-typed value to its database form: enums to numbers, converters, the not-null defaults.</summary>
		public object ToDbValue(object value, bool defaultAsNull = false) {
			DbTypeProperties prop = DbTypeProp;
			// Null or DBNull is written as NULL for nullable columns or when the provider has no
			// default. Otherwise the provider's default is converted recursively and written in
			// its place.
			if (value == null || value is DBNull)
				return IsNullable || prop.DefaultValue == null ? null : ToDbValue(prop.DefaultValue);
			// With SaveNull on a nullable member, the type's default (0 for int?, Guid.Empty for
			// Guid?) is written as NULL. Reference types compare against null.
			if (defaultAsNull && IsNullable && Equals(value, BaseType.IsValueType ? Activator.CreateInstance(BaseType) : null))
				return null;
			if (defaultAsNull && value is string s && s.Length == 0 && IsNullable)
				return null;
			// Enums are stored as Int32 before any converter is applied.
			if (value is Enum)
				return Convert.ToInt32(value, CultureInfo.InvariantCulture);
			if (prop.Converter != null)
				return prop.Converter.ToDb(value);
			// DateTime.MinValue is replaced by the provider's default DateTime, and FromDbValue
			// maps that value back.
			if (value is DateTime dt && dt == DateTime.MinValue && prop.DefaultValue is DateTime min)
				return min;
			return value;
		}

		/// <summary>Converts a value read from the database to the member's type.</summary>
		public object FromDbValue(object value) {
			DbTypeProperties prop = DbTypeProp;
			// The converter runs first, so its output drives the null check and the conversions
			// below.
			if (prop.Converter != null)
				value = prop.Converter.FromDb(value);
			// A NULL value becomes default(T) for plain value types (0 for int) and null for
			// Nullable<> or reference types.
			if (value == null || value is DBNull)
				return Type.IsValueType && !IsNullableType ? Activator.CreateInstance(Type) : null;
			Type target = BaseType;
			if (target.IsInstanceOfType(value)) {
				if (value is DateTime dt && !IsNullableType && prop.DefaultValue is DateTime min && dt == min)
					return DateTime.MinValue;
				return value;
			}
			if (target.IsEnum)
				return Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			if (target == typeof(Guid))
				return value is byte[] b ? new Guid(b) : Guid.Parse(value.ToString());
			if (target == typeof(string))
				return value is byte[] bytes ? System.Text.Encoding.UTF8.GetString(bytes) : Convert.ToString(value, CultureInfo.InvariantCulture);
			if (target == typeof(object))
				return value;
			// Any remaining value is converted with the invariant culture, so a decimal read for
			// an int member becomes an int. Incompatible values throw.
			return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Unlike IsNullable, this ignores the Nullable flag, so a flagged plain value type still
		/// gets its default on NULL.
		/// </summary>
		private bool IsNullableType => Nullable.GetUnderlyingType(Type) != null;

		/// <summary>Sets the member from a database value.</summary>
		public void SetConvertValue(object obj, object dbValue) {
			SetValue(obj, FromDbValue(dbValue));
		}

		public bool Exists() => Adapter.FieldExists(DbName);

		/// <summary>Renames the column from its former name when only the former exists.</summary>
		public Result RenameFieldFrom(string oldDbName) => Adapter.Provider.RenameField(Adapter, oldDbName, DbName);

		public override string ToString() {
			return Name + " (" + DbName + ")";
		}
	}
}
