using System;
using System.Globalization;
using Worm.Authentication;

namespace Worm.Settings {
	/// <summary>
	/// A stored setting: a key, for everybody or for one owner (a user), and its value kept as
	/// invariant text (mapped objects by their id, enums by name).
	/// </summary>
	[DbTable("Setting")]
	public class Setting : DbObject<Setting> {
		[DbField(200, FieldFlags.Required | FieldFlags.Indexed)]
		public string Key { get; set; }

		[DbField(FieldFlags.Nullable)]
		public int? OwnerId { get; set; }

		[DbField("Value", FieldFlags.Clob)]
		public string ValueText { get; set; }

		[DbField(500)]
		public string Description { get; set; }

		/// <summary>The value as stored text; set, it takes any value (saved by Save).</summary>
		public object Value {
			get => ValueText;
			set => ValueText = ToText(value);
		}

		public T GetValue<T>() => (T)FromText(ValueText, typeof(T));

		public static string ToText(object value) {
			switch (value) {
				case null:
					return null;
				case IDbObject dbObject:
					return dbObject.IsNew ? null : dbObject.Id.ToString(CultureInfo.InvariantCulture);
				case DateTime date:
					return date.ToString("o", CultureInfo.InvariantCulture);
				case Enum e:
					return e.ToString();
				default:
					return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
		}

		/// <summary>The text as the type: a mapped object is loaded by its id, a type with a static Parse(string) (not IConvertible) by it; null or empty text gives the type's default.</summary>
		public static object FromText(string text, Type type) {
			Type baseType = Nullable.GetUnderlyingType(type) ?? type;
			if (string.IsNullOrEmpty(text))
				return type == typeof(string) ? text : type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
			if (typeof(IDbObject).IsAssignableFrom(baseType))
				return Factory.GetTableAdapter(baseType).GetObjectById(int.Parse(text, CultureInfo.InvariantCulture), false);
			if (baseType.IsEnum)
				return Enum.Parse(baseType, text, true);
			if (baseType == typeof(DateTime))
				return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			if (baseType == typeof(Guid))
				return Guid.Parse(text);
			if (baseType == typeof(TimeSpan))
				return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
			var parse = baseType.GetMethod("Parse", new[] { typeof(string) });
			if (parse != null && parse.IsStatic && !typeof(IConvertible).IsAssignableFrom(baseType))
				return parse.Invoke(null, new object[] { text });
			return Convert.ChangeType(text, baseType, CultureInfo.InvariantCulture);
		}

		private static Setting Find(int? ownerId, string key) {
			return ownerId.HasValue ? Get(s => s.Key == key && s.OwnerId == ownerId) : Get(s => s.Key == key && s.OwnerId == null);
		}

		#region Read and write by key

		public static T GetValue<T>(string key, T defaultValue = default) => GetValue((int?)null, key, defaultValue);

		public static T GetValue<T>(IDbObject owner, string key, T defaultValue = default) => GetValue(owner?.Id, key, defaultValue);

		public static T GetValue<T>(IUser owner, string key, T defaultValue = default) => GetValue(owner?.Id, key, defaultValue);

		/// <summary>The owner's value of the key, or the default when it has none.</summary>
		public static T GetValue<T>(int? ownerId, string key, T defaultValue = default) {
			Setting setting = Find(ownerId, key);
			return setting == null ? defaultValue : setting.GetValue<T>();
		}

		public static Result SetValue<T>(string key, T value, string description = null) => SetValue((int?)null, key, value, description);

		public static Result SetValue<T>(IDbObject owner, string key, T value, string description = null) => SetValue(owner?.Id, key, value, description);

		public static Result SetValue<T>(IUser owner, string key, T value, string description = null) => SetValue(owner?.Id, key, value, description);

		/// <summary>Stores the owner's value of the key (the description only when given).</summary>
		public static Result SetValue<T>(int? ownerId, string key, T value, string description = null) {
			Setting setting = Find(ownerId, key) ?? new Setting { Key = key, OwnerId = ownerId };
			setting.Value = value;
			if (description != null)
				setting.Description = description;
			return setting.Save();
		}

		#endregion

		public override string ToString() => Key + " = " + ValueText;
	}
}
