/*
 * Login dialog that picks a database connection from saved local settings, builds the provider for
 * it and raises LoginAttempt so the host can verify the typed credentials. On load it fills the
 * connection combo and connects to the selected entry, falling back to the connection window when
 * no settings exist. OK reconnects, raises the event and shows the returned message. On success it
 * remembers the chosen connection and closes with a true DialogResult. Enter, Escape and stray
 * typing are routed through key and text overrides.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Effects;
using DevExpress.Xpf.Editors;
using Worm.Authentication;
using Worm.Ui.Wpf;

namespace Worm.Ui.Usability.Forms
{
	/// <summary>
	/// Interaction logic for LoginWindow.xaml
	/// </summary>
	public sealed partial class UiLoginWindow : UiBaseWindow
	{
		private const int MaxVisibleRows = 2;
		private const int MaxVisibleChars = 100;

		private bool _isEnterPressed;
		/// <summary>
		/// Height before the connection combo is shown; SetSettingsComboVisibility adds the combo's
		/// height to it.
		/// </summary>
		private double _initialHeight;
		public UiLoginWindow()
		{
			Initialize();
		}

		public Worm.Provider.DbProvider DbProvider
		{
			get
			{
				return Factory.Provider;
			}
			set
			{
				Factory.Provider = value;
				// The new provider goes to the Factory and to every registered adapter, so they
				// all use the same connection.
				Factory.RegisteredAdapters.ForEach(adapter=>adapter.Provider=value);
			}
		}

		private void Initialize()
		{
			InitializeComponent();
			btnChangeDatabaseImg.Source = WpfProvider.GetResImage("database");
			txtVersion.Text = "Wersja " + Assembly.GetEntryAssembly().GetName().Version;
			var identity = System.Security.Principal.WindowsIdentity.GetCurrent();
			txtLogin.NullText = identity.Name;
			_initialHeight = Height;
			Loaded += UiLoginWindowLoaded;
		}

		void UiLoginWindowLoaded(object sender, RoutedEventArgs e)
		{
			// Run once by hand to set the initial visual state before subscribing to later
			// changes.
			OnTxtLoginEditValueChanged(this, null);
			txtLogin.EditValueChanged += OnTxtLoginEditValueChanged;
			SetSettingsComboItemSource();
			if (txtLogin.EditValue != null)
			{
				txtLogin.Focus();
			}
			else
			{
				btnOK.Focus();
			}
		}

		private void SetSettingsComboItemSource()
		{
			if (LocalSettings.SettingsFileExists)
			{
				var localSettings = LocalSettings.Load();
				// With one or zero entries there is nothing to choose, so the combo and its label
				// are hidden. With zero, the connection window opens, and it calls back into this
				// method after it closes.
				if(localSettings.Items.Count<=1)
				{
					SetSettingsComboVisibility(false);
				}

				if(localSettings.Items.Count==0)
				{
					BtnChangeDatabaseClick(this, null);
				}
				else
				{
					settingsCombo.ItemsSource = localSettings.Items;
					settingsCombo.SelectedIndex = GetSelectedIndex(localSettings);
					settingsCombo.DisplayMember = "Name";
				}
				
				ConnectBySettings();
			}
			else
			{
				SetSettingsComboVisibility(false);
				BtnChangeDatabaseClick(this, null);
			}
		}

		private int GetSelectedIndex(LocalSettings settings)
		{
			// Returns the index of the first entry whose name matches the previously selected
			// company, or 0 if there is none.
			var item = settings.Items.FirstOrDefault(item => item.Name == settings.PreviouslySelectedCompany);
			if (item != null)
			{
				return settings.Items.IndexOf(item);
			}

			return 0;
		}

		private void SetSettingsComboVisibility(bool isVisible)
		{
			var visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
			settingsCombo.Visibility = visibility;
			settingsLabel.Visibility = visibility;
			// For example, an initial height of 300 and a combo height of 25 give 325 when shown
			// and 300 when hidden.
			Height = isVisible ? _initialHeight + settingsCombo.Height : _initialHeight;
		}

		/// <summary>
		/// Last connected entry, shared by all instances; a successful OK reads its Name to
		/// remember the company.
		/// </summary>
		public static SettingItem Settings { get; set; }

		private void OnTxtLoginEditValueChanged(object sender, EditValueChangedEventArgs e)
		{
			bool isLoginPanelVisible = !string.IsNullOrEmpty(txtLogin.Text);
			VisualStateManager.GoToElementState(mainGrid, isLoginPanelVisible ? "Visible" : "Hidden", true);
		}

		internal void ConnectBySettings()
		{
			var settingsItem = settingsCombo.SelectedItem as SettingItem;
			if (settingsItem == null) return;
			Settings = settingsItem;
			// The provider type is built by reflection with server, database, user and password
			// arguments. A type that isn't a DbProvider yields null.
			DbProvider = Activator.CreateInstance(settingsItem.ProviderType,
				settingsItem.Server, settingsItem.Database, settingsItem.User, settingsItem.GetPassword())
				as Worm.Provider.DbProvider;
		}

		public event LoginEventHandler LoginAttempt;

		public void OnLoginAttempt(LoginEventArgs args)
		{
			var handler = LoginAttempt;
			if (handler != null) handler(this, args);
		}

		private void BtnOkClick(object sender, RoutedEventArgs e)
		{
			// After Enter, OnKeyDown has already run this login and then set the flag. The next
			// call clears the flag and returns instead of trying a second time.
			if (_isEnterPressed)
			{
				_isEnterPressed = false;
				return;
			}

			ConnectBySettings();
			var login = new LoginEventArgs(txtLogin.Text, txtPassword.Password);
			OnLoginAttempt(login);
			txtInfo.Text = string.IsNullOrEmpty(login.Message) ? "Logowanie nieudane" : login.Message;
			if (!login.LoginSucceed)
			{
				// The Result is also written to the Log when there are more than two messages or
				// more than MaxVisibleChars characters in total; two 60-character messages make
				// 120 and are logged.
				if(login.Result.Messages.Count>2 || login.Result.Messages.Sum(m=>m.Text.Length)>MaxVisibleChars)
				{
					Log.Add(login.Result);
				}
				return;
			}

			DialogResult = true;
			
			if(LocalSettings.CanSave)
			{
				var localSettings = LocalSettings.Load();
				if (localSettings != null)
				{
					localSettings.PreviouslySelectedCompany = Settings.Name;
					localSettings.Save();
				}
			}
			
			Close();
		}

		private void BtnCancelClick(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}

		private void BtnChangeDatabaseClick(object sender, RoutedEventArgs e)
		{
			var w = new UiDatabaseConnectionWindow(DbProvider);
			w.ShowDialog();
			// When the connection window asks to end the login, this window closes without
			// reloading settings.
			if (w.CloseLoginWindow)
			{
				Close();
				return;
			}
			SetSettingsComboVisibility(true);
			SetSettingsComboItemSource();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Return:
					BtnOkClick(this, null);
					_isEnterPressed = true;
					break;
				case Key.Escape:
					BtnCancelClick(this, null);
					break;
			}
		}

		protected override void OnTextInput(TextCompositionEventArgs e)
		{
			var focusedElement = System.Windows.Input.FocusManager.GetFocusedElement(this);
			// Typing while neither credential box has focus moves focus to the login box. If that
			// box is empty, the typed text becomes its content and the caret goes after it.
			if(!string.IsNullOrEmpty(e.Text) && focusedElement!=txtLogin && focusedElement!=txtPassword)
			{
				txtLogin.Focus();
				if(string.IsNullOrEmpty(txtLogin.Text))
				{
					txtLogin.Text = e.Text;
					txtLogin.SelectionStart = txtLogin.Text.Length;
				}
			}
			base.OnTextInput(e);
		}
	}
}
