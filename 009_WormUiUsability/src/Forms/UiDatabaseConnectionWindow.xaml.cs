/*
 * Code-behind for a dialog that edits a list of named database connection settings loaded from
 * LocalSettings. The selected SettingItem is exposed through wrapper properties that write into it
 * and clear the last connection-test result. Server and database lists are fetched on demand
 * through a DbProvider that SetProvider rebuilds from the current item. SetProvider also repoints
 * the global Factory and its adapters at that provider. OK checks every item, tests the connection
 * unless database creation is allowed, and then saves. The install button creates the database if
 * asked, installs modules and updates the product.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;


using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;

using Worm.Provider;
using Worm.Ui.Core;
using Worm.Ui.Core.Product;
using Worm.Ui.Wpf;
using Worm.Ui.Wpf.Forms;

namespace Worm.Ui.Usability.Forms
{
	public partial class UiDatabaseConnectionWindow
	{
		/// <summary>
		/// Whether a user-level settings file existed at load or after copying. OnGotFocus compares
		/// it with the current state to detect that the file has disappeared.
		/// </summary>
		private bool _userLocal;
		protected DbProvider DbProvider { get; set; }
		public bool CloseLoginWindow;
		private SettingItem _currentSettingItem;
		/// <summary>
		/// Preset results assigned to ValidationResult when a connection or database-list lookup
		/// fails.
		/// </summary>
		private readonly Result _connectionFailResult = new Result().AddError("Nie udało się nawiązać połączenia");
		private readonly Result _databaseNamesFailResult = new Result().AddError("Nie udało się pobrać nazw baz danych.");

		/// <summary>
		/// The passed provider stays in use only until SetProvider finds a setting item with a
		/// provider type. The server list is not queried here. It is queried when the popup first
		/// opens or refresh is clicked, because ServerNames blocks behind a wait window.
		/// </summary>
		public UiDatabaseConnectionWindow(DbProvider dbProvider)
		{
			DbProvider = dbProvider;
			InitializeComponent();
			MinHeight = Height;
			MinWidth = Width;
			BtnInstallModule.Visibility = Visibility.Collapsed;
			cbxServer.ItemsSource = null;

			Loaded += (se, e) => LoadFromSettings();
			btnRefreshServers.Click += (se, a) => cbxServer.ItemsSource = ServerNames;
			cbxServer.PopupOpening += (se, a) =>
			{
				if (cbxServer.ItemsSource == null)
					cbxServer.ItemsSource = ServerNames;
			};
			btnRefreshDatabases.Click += (se, a) => cbxDatabase.ItemsSource = DatabaseNames;
			// DatabaseNames is read twice here. Each read rebuilds the provider and queries again,
			// and the error result is shown when the second read is empty.
			cbxDatabase.DefaultButtonClick += (se, a) =>
			                                  	{
			                                  		cbxDatabase.ItemsSource = DatabaseNames;
			                                  		if (!DatabaseNames.Any())
			                                  			ValidationResult = _databaseNamesFailResult;
			                                  	};
			GotFocus += OnGotFocus;
		}

		public string CurrentSettingInfo => "Używasz konfiguracji " + (LocalSettings.UserSettingsFileExists ? "lokalnej" : "globalnej");
		public bool IsUserSetting => LocalSettings.UserSettingsFileExists;
		public bool CanEdit => LocalSettings.CanSave && CurrentSettingItem != null;
		public bool CanSave => LocalSettings.CanSave;

		/// <summary>
		/// Each read rebuilds the provider from the current item and runs the lookup under a wait
		/// window. If the item has no provider type, the previously held DbProvider answers.
		/// </summary>
		public IEnumerable<string> ServerNames
		{
			get
			{
				SetProvider();
				WaitWindow.BeginLongOperation("Pobieranie nazw serwerów", false);
				var result = DbProvider.GetServers();
				WaitWindow.EndLongOperation();
				return result;
			}
		}

		/// <summary>
		/// Returns an empty list without contacting anything when settings are missing or empty, or
		/// when the rebuilt provider has a blank server. Otherwise the names come back sorted.
		/// </summary>
		public IEnumerable<string> DatabaseNames
		{
			get
			{
				if (LocalSettings?.Empty ?? true) 
					return Enumerable.Empty<string>();

				SetProvider();
				if (string.IsNullOrEmpty(DbProvider.ConnectParams.Server))
					return Enumerable.Empty<string>();
				WaitWindow.BeginLongOperation("Pobieranie nazw baz danych", false);
				var result = DbProvider.GetDatabases().OrderBy(dn => dn);
				WaitWindow.EndLongOperation();
				return result;
			}
		}

		public LocalSettings LocalSettings { get; set; }

		/// <summary>
		/// Selecting a different item clears the old test result. It then raises change
		/// notifications for every wrapper property so bound editors reread the new item. Setting
		/// the same item again does nothing.
		/// </summary>
		public SettingItem CurrentSettingItem
		{
			get => _currentSettingItem;
			set
			{
				if (Equals(value, _currentSettingItem)) return;
				_currentSettingItem = value;
				ValidationResult = null;

				OnPropertyChanged(nameof(Provider));
				OnPropertyChanged(nameof(Password));
				OnPropertyChanged(nameof(Database));
				OnPropertyChanged(nameof(Server));
				OnPropertyChanged(nameof(User));
				OnPropertyChanged(nameof(IsIntegrity));
				OnPropertyChanged(nameof(CurrentSettingItem));
				OnPropertyChanged(nameof(CanEdit));
				OnPropertyChanged(nameof(CanSave));
			}
		}

		/// <summary>
		/// This setter and the Server, Database, User and Password setters dereference
		/// CurrentSettingItem, so an item must be selected. They also clear ValidationResult
		/// through OnSettingItemPropertyChanged, so a test result never outlives an edit.
		/// </summary>
		public Type Provider
		{
			get => CurrentSettingItem?.ProviderType;
			set
			{
				CurrentSettingItem.ProviderType = value;
				OnSettingItemPropertyChanged(nameof(Provider));
			}
		}

		public string Server
		{
			get => CurrentSettingItem?.Server;
			set
			{
				CurrentSettingItem.Server = value;
				OnSettingItemPropertyChanged(nameof(Server));
			}
		}

		public string Database
		{
			get => CurrentSettingItem?.Database;
			set
			{
				CurrentSettingItem.Database = value;
				OnSettingItemPropertyChanged(nameof(Database));
			}
		}

		public string User
		{
			get => CurrentSettingItem?.User;
			set
			{
				CurrentSettingItem.User = value;
				// IsIntegrity is derived from User, so it changes with it.
				OnPropertyChanged(nameof(IsIntegrity));
				OnSettingItemPropertyChanged(nameof(User));
				txtUser.DoValidate();
			}
		}

		public string Password
		{
			get => CurrentSettingItem?.GetPassword();
			set
			{
				CurrentSettingItem.SetPassword(value);
				OnSettingItemPropertyChanged(nameof(Password));
				txtPassword.DoValidate();
			}
		}

		private Result _validationResult;

		public Result ValidationResult
		{
			get => _validationResult;
			set
			{
				if (Equals(value, _validationResult)) return;
				_validationResult = value;
				OnPropertyChanged(nameof(ValidationResult));
			}
		}

		/// <summary>
		/// Integrated mode is encoded only as User being null. True clears both credentials to
		/// null. False sets both to empty strings, making User non-null so the user and password
		/// validators require input.
		/// </summary>
		public bool IsIntegrity
		{
			get => User == null;
			set
			{
				if (value)
				{
					User = null;
					Password = null;
				}
				else
					Password = User = "";
				OnPropertyChanged(nameof(IsIntegrity));
			}
		}

		public bool IsManyProviders => WormUiModule.AvaliableProviders.Count() > 1;

		public IEnumerable<SettingItem> SettingsItems => LocalSettings?.Items;

		/// <summary>
		/// Falls back to a new LocalSettings when Load returns null. An empty list gets one blank
		/// item through the add handler, which that item then stays selected by FirstOrDefault.
		/// Empty-string users are turned into null, so those items show as integrated.
		/// </summary>
		private void LoadFromSettings()
		{
			LocalSettings = LocalSettings.Load() ?? new LocalSettings();
			var items = LocalSettings.Items;
			if (items.Count == 0) 
				BtnAddConfigurationClick(null, null);
			items.ForEach(si =>
			              	{
			              		if (si.User == "")
			              			si.User = null;
			              	});
			CurrentSettingItem = items.FirstOrDefault();
			OnPropertyChanged(nameof(SettingsItems));
			_userLocal = LocalSettings.UserSettingsFileExists;
		}

		private void SaveSettings() => LocalSettings.Save();

		/// <summary>
		/// The dialog closes with a true result only after every check in OnBeforeSave passes and
		/// the settings are saved.
		/// </summary>
		private void BtnOkClick(object sender, RoutedEventArgs e)
		{
			if (!OnBeforeSave()) return;
			SaveSettings();

			DialogResult = true;
			Close();
		}

		/// <summary>
		/// Rules run in this order, each across all items. The first failing rule selects the
		/// offending item and focuses its editor. Names are compared case-insensitively, so "Prod"
		/// and "prod" count as 2 and fail. A password is required only when a user is given. Unless
		/// AllowCreateDb is set, the currently selected item's connection must also succeed.
		/// </summary>
		private bool OnBeforeSave()
		{
			if (HasError(ls => string.IsNullOrWhiteSpace(ls.Name), teName)) return false;
			if (HasError(ls => string.IsNullOrWhiteSpace(ls.Server), cbxServer)) return false;
			if (HasError(ls => string.IsNullOrWhiteSpace(ls.Database), cbxDatabase)) return false;
			if (HasError(ls => LocalSettings.Items.Count(s => string.Equals(s.Name, ls.Name, StringComparison.InvariantCultureIgnoreCase)) > 1, teName)) return false;
			if (HasError(ls => !string.IsNullOrWhiteSpace(ls.User) && string.IsNullOrWhiteSpace(ls.Password), txtPassword)) return false;

			if (AppHelper.AllowCreateDb)
				return true;
			return ValidateConnection().Succeed;
		}

		/// <summary>
		/// LastOrDefault picks the last matching item when several break the same rule.
		/// </summary>
		private bool HasError(Func<SettingItem, bool> predicate, BaseEdit editControl)
		{
			var errorSettingItem = LocalSettings.Items.LastOrDefault(predicate);
			if (errorSettingItem == null)
				return false;
			CurrentSettingItem = errorSettingItem;
			editControl.Focus();
			return true;
		}

		private void BtnCancelClick(object sender, RoutedEventArgs e)
		{
			DialogResult = false;

			// Because && binds tighter than ||, this flags the login window to close either when
			// there are no settings or when the only one left is empty.
			if (LocalSettings.Empty || LocalSettings.HasEmptySetting && LocalSettings.Items.Count == 1)
				CloseLoginWindow = true;

			Close();
		}

		/// <summary>
		/// The button is collapsed in the constructor. Answering No skips creation but still tests
		/// the connection, and Cancel aborts. Module installation is confirmed only when the batch
		/// check produced messages. The product is updated afterwards if the running application is
		/// newer than the database.
		/// </summary>
		private void BtnInstallModuleClick(object sender, RoutedEventArgs e)
		{
			var result = new Result();
			SetProvider();
			if (!DbProvider.DatabaseExists())
			{
				var dr = UiMessageBox.Show($"Baza danych '{DbProvider.ConnectParams.Database}' nie istnieje. Czy chcesz ją utworzyć?", "Brak bazy danych", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, null, true);
				if (dr == MessageBoxResult.Cancel)
					return;
				if (dr == MessageBoxResult.Yes)
				{
					WaitWindow.BeginLongOperation("Tworzenie bazy danych", false);
					result += DbProvider.CreateDatabase(false);
					WaitWindow.EndLongOperation();
				}
			}
			result += TestConnect();
			if (result.Succeed)
			{
				Factory.Provider = DbProvider;

				var batchResult = new Result();
				WormModule.ModulesUpdateBatch(batchResult).ForEach(b => batchResult.AddInfo(b));
				if (batchResult.HasMessages && !UiResultWindow.ShowConfirmDialog("Przeprowadzić instalację modułów?", batchResult))
					return;

				WaitWindow.BeginLongOperation("Instalacja modułów", false);
				result = WormModule.InstallModules(true);
				WaitWindow.EndLongOperation();
				if (result.Succeed)
					result.AddInfo("Zakończono instalację modułów systemu");
				var checkResult = CheckVersion(out var assembly);
				if (checkResult.IsAppNewerThanDb)
					result += Product.UpdateProduct(assembly);
			}

			Log.Add(result, true, true, false);
		}

		/// <summary>
		/// Compares the entry assembly's version with the version stored in the database.
		/// </summary>
		private static CheckVersionResult CheckVersion(out Assembly assembly)
		{
			assembly = Assembly.GetEntryAssembly();
			return Product.CheckVersion(assembly);
		}

		private void CbxDatabasePopupOpening(object sender, RoutedEventArgs e) => OnPropertyChanged(nameof(Server));

		/// <summary>
		/// Defaults to the current item. Version checks run only after both the connection and the
		/// database validation succeed. The branches are tried in order: product missing, equal
		/// versions with outdated tables, application newer, application older, otherwise schema
		/// matches. The wait window is closed on every normal return.
		/// </summary>
		private Result TestConnect(SettingItem settingItem = null)
		{
			WaitWindow.BeginLongOperation("Sprawdzanie połączenia", false);
			SetProvider(settingItem ?? CurrentSettingItem);
			var result = DbProvider.CheckConnection();

			if (result.Succeed)
			{
				AppHelper.SetCustomSchemas();
				AppHelper.ValidateDatabase(result);
				if (result.Succeed)
				{
					var ver = CheckVersion(out _);
					if (ver.DbVersion == null)
						result.AddWarning("Produkt nie jest zainstalowany w bazie danych.");
					else if (ver.AreVersionsEquals && !WormModule.AreModulesTablesUpToDate())
						result.AddWarning("Struktura bazy danych jest niezgodna ze schematem.");
					else if (ver.IsAppNewerThanDb)
						result.AddWarning($"Wersja programu ({ver.AppVersion.ToString(3)}) jest nowsza niż wersja bazy danych ({ver.DbVersion.ToString(3)}).");
					else if (ver.IsAppOlderThanDb)
						result.AddWarning($"Wersja produktu jest nieaktualna. Zaktualizuj do wersji '{ver.DbVersion.ToString(3)}'");
					else
						result.AddInfo("Struktura bazy danych jest zgodna ze schematem.");
				}
			}
			WaitWindow.EndLongOperation();
			return result;
		}

		private void SetProvider() => SetProvider(CurrentSettingItem);

		/// <summary>
		/// Builds the provider through a constructor taking server, database, user and password, so
		/// the provider type must have one. The global Factory and every registered adapter are
		/// switched to it. An item without a provider type leaves everything unchanged.
		/// </summary>
		private void SetProvider(SettingItem settingItem)
		{
			var providerType = settingItem?.ProviderType;
			if (providerType == null)
				return;
			DbProvider = (DbProvider) Activator.CreateInstance(providerType, settingItem.Server, settingItem.Database, settingItem.User, settingItem.GetPassword());
			Factory.Provider = DbProvider;
			Factory.RegisteredAdapters.ForEach(adapter => adapter.Provider = DbProvider);
		}

		private void BtnTestClick(object sender, RoutedEventArgs e) => ValidateConnection();

		/// <summary>
		/// On success the real result is shown. On failure the fixed failure result is shown, plus
		/// a message box with the details.
		/// </summary>
		private Result ValidateConnection()
		{
			var result = TestConnect();
			if (result.Succeed)
				ValidationResult = result;
			else
			{
				ValidationResult = _connectionFailResult;
				UiMessageBox.Show($"Nie udało się nawiązać połączenia.{Environment.NewLine}{result}", "Błąd połączenia", MessageBoxButton.OK, MessageBoxImage.Hand, null, false);
			}
			return result;
		}

		private void BtnDelConfigurationClick(object sender, RoutedEventArgs e)
		{
			if (CurrentSettingItem == null)
				return;
			LocalSettings.Items.Remove(CurrentSettingItem);
			// Selects the first remaining item, or null once the list is empty, which turns
			// CanEdit off.
			CurrentSettingItem = LocalSettings.Items.FirstOrDefault();
		}

		private void BtnAddConfigurationClick(object sender, RoutedEventArgs e)
		{
			// At most one empty setting may exist at a time.
			if (LocalSettings.HasEmptySetting)
				return;

			var item = new SettingItem();
			LocalSettings.Items.Add(item);
			CurrentSettingItem = item;
			teName.Focus();
			teName.SelectAll();
		}

		/// <summary>
		/// Setting _userLocal lets a later focus event notice if the copied user file is removed.
		/// </summary>
		private void BtnCopyToUserClick(object sender, ItemClickEventArgs e)
		{
			LocalSettings.CopyToUser();
			_userLocal = true;
			OnSettingTypeChanged();
		}

		private void BtnOpenFolderClick(object sender, ItemClickEventArgs e) => LocalSettings.OpenFolder();

		/// <summary>
		/// Refreshes the setting-type labels each time the window gains focus. Settings are
		/// reloaded when a user file was in use but no longer exists.
		/// </summary>
		private void OnGotFocus(object sender, RoutedEventArgs routedEventArgs)
		{
			OnSettingTypeChanged();
			if (_userLocal && !IsUserSetting)
				LoadFromSettings();
		}

		private void OnSettingTypeChanged()
		{
			OnPropertyChanged(nameof(CurrentSettingInfo));
			OnPropertyChanged(nameof(IsUserSetting));
			OnPropertyChanged(nameof(CanEdit));
			OnPropertyChanged(nameof(CanSave));
		}

		private void TeName_OnValidate(object sender, ValidationEventArgs e)
		{
			ValidateIsEmpty(e, "nazwę konfiguracji");
			// The duplicate check runs only after the empty check passed, and it ignores case.
			if (e.IsValid && LocalSettings.Items.Count(it => string.Equals(it.Name, (string) e.Value, StringComparison.InvariantCultureIgnoreCase)) > 1)
				e.SetError("Konfiguracja o podanej nazwie już istnieje");
		}

		private void CbxServer_OnValidate(object sender, ValidationEventArgs e) => ValidateIsEmpty(e, "nazwę serwera");

		private void CbxDatabase_OnValidate(object sender, ValidationEventArgs e) => ValidateIsEmpty(e, "nazwę bazy dancych");

		private void TxtUser_OnValidate(object sender, ValidationEventArgs e)
		{
			// In integrated mode the user and password editors are always valid.
			if (!IsIntegrity)
				ValidateIsEmpty(e, "użytkownika");
			else
				e.IsValid = true;
		}

		private void TxtPassword_OnValidate(object sender, ValidationEventArgs e)
		{
			if (!IsIntegrity)
				ValidateIsEmpty(e, "hasło");
			else
				e.IsValid = true;
		}

		/// <summary>
		/// Leaves the event untouched when the value is non-blank.
		/// </summary>
		private static void ValidateIsEmpty(ValidationEventArgs e, string message)
		{
			if (string.IsNullOrWhiteSpace((string) e.Value))
				e.SetError($"Wpisz {message}");
		}

		void OnSettingItemPropertyChanged(string propertyName)
		{
			ValidationResult = null;
			OnPropertyChanged(propertyName);
		}
	}
}
