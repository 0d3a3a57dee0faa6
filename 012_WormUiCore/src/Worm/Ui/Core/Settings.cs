using System.Collections.Generic;
using System.Linq;
using Worm.Settings;

namespace Worm.Ui.Core {
	/// <summary>The program-wide settings (Setting rows without an owner), read once and saved together.</summary>
	public class Settings {
		private IDictionary<string, Setting> _dictionary;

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

		private T Get<T>(string key, T defaultValue) => Dictionary.TryGetValue(key, out var setting) ? setting.GetValue<T>() : defaultValue;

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
