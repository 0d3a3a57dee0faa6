/*
 * XML-serialized list of company database connections kept in a Settings.xml file. The file lives
 * in a per-user folder when a copy exists there, and otherwise in a shared application-data
 * folder. The static constructor creates the application folders before any member runs. Load
 * never throws and yields empty settings for a missing or unreadable file. Save reports failure as
 * false, and CanSave tells beforehand whether the chosen file can be written.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Worm.Ui.Usability
{
    [Serializable]
    public class LocalSettings
    {
        private static readonly XmlSerializer __serializer;
        static LocalSettings()
        {
            __serializer = new XmlSerializer(typeof(LocalSettings));
            CreateDirectoryIfNotExists(GlobalSettings.CommonApplicationDataFolder);
            CreateDirectoryIfNotExists(GlobalSettings.UserApplicationDataFolder);
            CreateDirectoryIfNotExists(GlobalSettings.TemplatesPath);
            CreateDirectoryIfNotExists(GlobalSettings.PluginsPath);
        }

        /// <summary>
        /// Items is never null to callers: a null assigned through the setter is replaced by an
        /// empty collection on the next read.
        /// </summary>
        private ObservableCollection<SettingItem> _items;
        public ObservableCollection<SettingItem> Items
        {
            get { return _items ?? (_items = new ObservableCollection<SettingItem>()); }
            set { _items = value; }
        }

        public string PreviouslySelectedCompany { get; set; }

        public static bool SettingsFileExists
        {
            get { return File.Exists(SettingsFilePath); }
        }

        public static bool UserSettingsFileExists
        {
            get { return File.Exists(UserSettingsFilePath); }
        }

        public static bool HasSettingFileWritePermission
        {
            get { return FileHelper.HasWritePermission(GlobalSettingsFilePath); }
        }

        /// <summary>
        /// Matches Save's target: when the user file exists Save writes there; otherwise it writes
        /// the shared file, whose write permission is what gets checked.
        /// </summary>
        public static bool CanSave
        {
            get { return UserSettingsFileExists || HasSettingFileWritePermission; }
        }

        static string GlobalSettingsFilePath
        {
            get { return Path.Combine(GlobalSettings.CommonApplicationDataFolder, "Settings.xml"); }
        }

        static string UserSettingsFilePath
        {
            get { return Path.Combine(GlobalSettings.UserApplicationDataFolder, "Settings.xml"); }
        }

        /// <summary>
        /// The user copy, once CopyToUser creates it, takes precedence over the shared file for
        /// both Load and Save.
        /// </summary>
        public static string SettingsFilePath
        {
            get
            {
                if (!UserSettingsFileExists)
                {
                    return GlobalSettingsFilePath;
                }
                return UserSettingsFilePath;
            }
        }

        public bool HasEmptySetting
        {
            get { return Items.Any(settingItem => string.IsNullOrEmpty(settingItem.Database) || string.IsNullOrEmpty(settingItem.Server)); }
        }

        public bool Empty
        {
            get { return !Items.Any(); }
        }

        private static void CreateDirectoryIfNotExists(string directory)
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        public bool Save()
        {
            try
            {
                // FileMode.Create overwrites an existing file, so each save replaces the whole
                // file.
                using (var fs = new FileStream(SettingsFilePath, FileMode.Create))
                {
                    __serializer.Serialize(fs, this);
                    fs.Close();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        public static LocalSettings Load()
        {
            if (!SettingsFileExists)
            {
                return new LocalSettings();
            }

            try
            {
                using (var fs = new FileStream(SettingsFilePath, FileMode.Open, FileAccess.Read))
                {
                    var result = (LocalSettings)__serializer.Deserialize(fs);
                    fs.Close();
                    return result;
                }
            }
            catch (Exception)
            {
                return new LocalSettings();
            }
        }

        /// <summary>
        /// File.Copy without overwrite throws if the user file already exists or the shared one is
        /// missing; afterwards SettingsFilePath points at the user copy.
        /// </summary>
        public void CopyToUser()
        {
            File.Copy(GlobalSettingsFilePath, UserSettingsFilePath);
        }

        public void OpenFolder()
        {
            // Opens, through the shell, the folder holding whichever settings file is in use.
            Process.Start(new ProcessStartInfo(UserSettingsFileExists ? GlobalSettings.UserApplicationDataFolder : GlobalSettings.CommonApplicationDataFolder) { UseShellExecute = true });
        }
    }
}
