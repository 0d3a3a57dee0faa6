/*
 * Wraps a table adapter with a display name and a "chosen" flag per object type, stored as a
 * setting. The flag is read from and written to a shared dictionary of settings under an
 * adapter-specific key. When that key is missing, the setter creates the setting through Setting
 * and adds it to the dictionary.
 */
using System.Collections.Generic;
using Worm;
using Worm.Settings;
using Worm.Ui.Core;

namespace Lorvirix.Manufacture.Business
{
    public class RevisableAdapter
    {
        private readonly IDictionary<string, Setting> _settings;
        public string _name;

        public RevisableAdapter(IDictionary<string, Setting> settings, TableAdapter tableAdapter)
        {
            _settings = settings;
            Adapter = tableAdapter;
        }

        /// <summary>
        /// The key joins a fixed prefix with the adapter's object type name, so adapters for the
        /// same type share one flag.
        /// </summary>
        private string SettingKey => "IsChoosedRevisableAdapter." + Adapter.ObjectTypeName;

        public TableAdapter Adapter { get; }

        public string Name
        {
            get
            {
                // Computed once: the type's XML summary with the type name in brackets, or only
                // the type name when no summary text exists.
                if (_name == null)
                {
                    var name = XmlSummary.Instance.Get(Adapter.ObjectType);
                    var typeName = Adapter.ObjectType.Name;
                    _name = !string.IsNullOrEmpty(name) ? name + " [" + typeName + "]" : typeName;
                }

                return _name;
            }
        }

        public bool IsChoosed
        {
            get
            {
                // A missing setting reads as false.
                if (!_settings.TryGetValue(SettingKey, out var setting))
                {
                    return false;
                }

                return setting.GetValue<bool>();
            }

            set
            {
                if (!_settings.TryGetValue(SettingKey, out var setting))
                {
                    // On the first write, the value is stored through Setting.SetValue, the stored
                    // record is fetched by key and cached in the dictionary; the assignment below
                    // then puts the same value on that cached record.
                    Setting.SetValue(SettingKey, value);
                    setting = Setting.Get(s => s.Key == SettingKey);
                    _settings.Add(SettingKey, setting);
                }

                setting.Value = value;
            }
        }
    }
}
