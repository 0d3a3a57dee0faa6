using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Worm.Settings;

namespace Worm.Ui.Core {
	/// <summary>The program-wide settings (Setting rows without an owner), read once and saved together.</summary>
	public class Settings {
		private static readonly Dictionary<Type, Dictionary<string, Type>> KeyTypes = new Dictionary<Type, Dictionary<string, Type>>();
		private IDictionary<string, Setting> _dictionary;
		private Dictionary<string, Type> _readTypes;

		/// <summary>The settings by key, read from the database on first use.</summary>
		public IDictionary<string, Setting> Dictionary {
			get {
				if (_dictionary == null) {
					_dictionary = new Dictionary<string, Setting>();
					foreach (var setting in Setting.Where(s => s.OwnerId == null).Load()) _dictionary[setting.Key] = setting;
				}
				return _dictionary;
			}
			set => _dictionary = value;
		}

		/// <summary>Digits after the point shown for decimal numbers.</summary>
		public int DefaultFloatPrecision {
			get => Get("System.DefaultFloatPrecision", 2);
			set => Set("System.DefaultFloatPrecision", value);
		}

		/// <summary>The value of the key, or the type's default when there is no such setting.</summary>
		public T Get<T>(string key) => Get(key, default(T));

		private T Get<T>(string key, T defaultValue) {
			if (_readTypes != null) _readTypes[key] = typeof(T);
			return Dictionary.TryGetValue(key, out var setting) ? setting.GetValue<T>() : defaultValue;
		}

		/// <summary>
		/// Refuses a program-wide setting whose text the type its key is read as (by this class's properties, each read
		/// once with no settings) can't read.
		/// </summary>
		public Result Check(Setting setting) {
			var result = new Result();
			if (!KeyTypes.TryGetValue(GetType(), out var types)) {
				var probe = (Settings)Activator.CreateInstance(GetType());
				probe.Dictionary = new Dictionary<string, Setting>();
				probe._readTypes = types = new Dictionary<string, Type>();
				foreach (var property in GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
					try {
						property.GetValue(probe);
					} catch (TargetInvocationException) {
						// a property working further on the default it read: its key is noted all the same
					}
				KeyTypes[GetType()] = types;
			}
			if (setting.OwnerId != null || string.IsNullOrEmpty(setting.ValueText) || !types.TryGetValue(setting.Key ?? "", out var type)) return result;
			object value;
			try {
				value = Setting.FromText(setting.ValueText, type);
			} catch (Exception) {
				value = null;
			}
			if (value == null) result.AddError(nameof(Setting.ValueText), $"Wartość '{setting.ValueText}' ustawienia '{setting.Key}' nie jest wartością typu {UiHelper.GetName(type)}.");
			return result;
		}

		/// <summary>Changes the value of the key (a new setting when missing); Save stores it.</summary>
		public void Set<T>(string key, T value) {
			if (!Dictionary.TryGetValue(key, out var setting)) Dictionary[key] = setting = new Setting { Key = key };
			setting.Value = value;
		}

		/// <summary>Creates the setting with its value and description when the database has no such key yet.</summary>
		public Result CreateDefault<T>(string key, T value, string description) {
			if (Setting.Where(s => s.Key == key && s.OwnerId == null).Any()) return new Result();
			var setting = new Setting { Key = key, Value = value, Description = description };
			Dictionary[key] = setting;
			return setting.Save();
		}

		/// <summary>Called before Save writes the settings.</summary>
		public virtual void BeforeSave() {
		}

		/// <summary>Writes every setting held.</summary>
		public virtual Result Save() {
			BeforeSave();
			var result = new Result();
			foreach (var setting in Dictionary.Values.ToList()) result.Append(setting.Save());
			return result;
		}
	}
}
