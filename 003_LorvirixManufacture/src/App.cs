/*
 * Sets up the application's static state in Main (Polish culture, cache file location, module
 * registration, a default MS SQL connection and the splash screen), then passes control to Init
 * with three login callbacks. Only when Init returns true does Main build the status-bar items,
 * title, logo and transaction settings and call Start. Factory.Terminate runs in either case.
 * CreateBarItems is also registered as the reload action, so the unit picker is rebuilt from the
 * logged user's units, and CreateUnitBar chooses and saves a default unit before it wires changes
 * back to the user record.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors.Settings;
using Lorvirix.Manufacture.ManufactureSplash;
using Worm;
using Worm.Authentication;
using Worm.Provider;
using Worm.Ui.Core;
using Worm.Ui.Usability;
using Worm.Ui.Usability.Forms;
using Hydra.Forte;
using Lorvirix.Manufacture.Business;
using Lorvirix.Manufacture.Location;
using Lorvirix.Manufacture.Schedule;
using Lorvirix.Manufacture.Properties;
using Worm.Ui.Wpf;
using Clcs = ClientCenter.Cacher;


namespace Lorvirix.Manufacture
{
	public class App : AppBase
	{
		public const string ErpName = "Forte";

		#region Main

		[STAThread]
		private static void Main(string[] args)
		{
			UserType = typeof(User);
			AppHelper = new AppHelper();
			Factory.AppId = "Lorvirix Produkcja";
			// Culture and UI culture are both set to pl-PL on the main thread before any module or
			// window is created, so formatting and text follow Polish rules from the start.
			Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("pl-PL");
			SystemAttributeFix.Fix();
			Clcs.StorageFile = GlobalSettings.CommonApplicationDataFolder + "\\lcache.cxm";
			UserBase<User>.UseSimpleHashing = true;
			// Modules are registered before the provider is assigned and before Init runs.
			// WormUiModule receives assembly names, a list of three provider types and a separate
			// list holding only MsSqlProvider.
			WormModule.RegisterModules(new WormModule[] {new WormUiModule(new[] {"Worm.Ui.Usability", "Lorvirix.Manufacture", "Lorvirix.Manufacture32"}, new[] {typeof(MsSqlProvider), typeof(PervasiveProvider), typeof(MySqlProvider)}, new[] {typeof(MsSqlProvider)}), new ManufactureModule(2012), new PropertyPermissionModule(), new LocationModule(), new PluginModule(null), new ScheduleModule()});
			Worm.Ui.Core.BusinessObject.ExcludeType(typeof(User), typeof(PervasiveProvider.DbTableInfo), typeof(PervasiveProvider.DbFieldInfo), typeof(Worm.Provider.MsSqlProvider.DbFieldInfo));
			// Default connection: local server, database "Produkcja", with null user and password.
			// It is assigned before ProcessArgs runs on the next line.
			Factory.Provider = new MsSqlProvider("(local)", "Produkcja", null, null);
			if (args.Length > 0) ProcessArgs(args);
			AppTheme.Current = AppTheme.DefaultTheme;
			SetSplashScreen(new ManufactureSplash.ManufactureSplash());

			// The three callbacks run around the login step. A false result skips all UI setup and
			// goes straight to Terminate.
			if (Init(OnBeforeLogin, OnDuringLogin, OnAfterLogin))
			{
				CreateBarItems();
				// The same method is registered for reloads. Because it clears both collections
				// first, repeated calls replace the unit bar instead of adding a second one.
				SetReloadAction(CreateBarItems);

				var companyName = ManufactureModule.CompanyName;
				var title = "LORVIRIX Produkcja - " + companyName;
				// With the null-conditional, a missing resource passes null to GetBitmapSource
				// rather than calling ToBitmap.
				Logo = WpfProvider.GetBitmapSource(Lorvirix.Manufacture.Properties.Resources.up64?.ToBitmap());

				// This is an exact type comparison, so a provider derived from MsSqlProvider does
				// not get transactions or the 120 timeout.
				if (Factory.Provider.GetType() == typeof(MsSqlProvider))
				{
					Factory.Provider.UseTransactions = true;
					DbProvider.TransactionTimeout = 120;
				}

				Start(title, LicenceBarText);
			}
			Factory.Terminate();
		}

		#endregion

		#region Functions

		private static void CreateBarItems()
		{
			CustomMenuActions.Clear();
			CustomStatusBarItems.Clear();

			CustomStatusBarItems.Add(CreateUnitBar());
		}

		private static string LicenceBarText
		{
			get
			{
				string lic;
				if (ManufactureModule.Licence != null)
				{
					lic = "Licencja na " + ManufactureModule.Licence.Quantity + " stanowisk";
					// Polish plural agreement: 1 takes "stanowisko", 2-4 take "stanowiska", and 0
					// or 5 and up keep "stanowisk". Only 2, 3 and 4 get "a": 22-24, 32-34 and so
					// on keep "stanowisk".
					if (ManufactureModule.Licence.Quantity == 1) lic += "o";
					else if (ManufactureModule.Licence.Quantity >= 2 && ManufactureModule.Licence.Quantity <= 4) lic += "a";
					// Only the date part of the warranty is compared, and it is compared against
					// the database clock rather than the local one.
					if (ManufactureModule.Licence.Warranty.Date < Factory.DbNow) lic += " BRAK GWARANCJI";
				}
				else
					lic = "Wersja demonstracyjna";
				return lic;
			}
		}

		/// <summary>
		/// The Result is replaced on every call. Logging in as admin (case-insensitive), or any
		/// stored session that belongs to admin, raises the static session limit by one.
		/// </summary>
		private static void OnBeforeLogin(object sender, LoginEventArgs args)
		{
			args.Result = new Result();
			// The Lorvirix user schema is set before User.Get, so the admin lookup goes through
			// it.
			ManufactureModule.SetUserSchemaToLorvirix();
			var adminUser = User.Get("admin");
			if (args.LoginName.Equals("admin", StringComparison.CurrentCultureIgnoreCase) ||
				DbObject<Session>.All().Any(ses => ses.UserId == adminUser.Id))
			{
				Session.MaxSessions++;
			}
		}

		private static void OnDuringLogin()
		{
			// The values are discarded. These lines only force the properties to be evaluated
			// while the login is in progress.
			_ = TemplateProvider.CurrentProvider;
			_ = TypeResolver.GetAllTypes();
		}

		private static void OnAfterLogin()
		{
			// If the connection check fails, neither the log entry nor the sales-order prefilter
			// is applied.
			if (Factory.Provider.CheckConnection().Fail) return;

			var result = new Result();
			Log.Add(result, false, true, false);

			// When the setting is off, sales order lines whose ZOrr equals 2 are excluded by
			// extending the adapter's prefilter.
			if (!ManufactureModule.Settings.ShowManuallyIssueSalesOrder)
				DbObject<SalesOrderLine>.Adapter.Prefilter += " AND (ZOrr <> 2)";
		}

		private static BarEditItem CreateUnitBar()
		{
			var unitBar = new BarEditItem {Content = "Dział"};
			// Items map each Role to its Name. With DisplayMember "Value" and ValueMember "Key",
			// the combo shows names and its EditValue is the Role itself.
			var settings = new ComboBoxEditSettings
			{
				IsTextEditable = false,
				ItemsSource = Session.LoggedUser.Units.ToDictionary(un => un, un => un.Name),
				DisplayMember = "Value",
				ValueMember = "Key"
			};

			// Example: units A, B and C with priorities 1, 3 and 3 give a maximum of 3, and
			// FirstOrDefault picks B. The choice is saved at once.
			if (Session.LoggedUser.CurrentUnit == null && Session.LoggedUser.Units.Any())
			{
				var maxUnitPriority = Session.LoggedUser.Units.Max(unm => Session.LoggedUser.GetRolePriority(unm));
				Session.LoggedUser.CurrentUnit = Session.LoggedUser.Units
					.FirstOrDefault(un => Session.LoggedUser.GetRolePriority(un) == maxUnitPriority);
				((IDbObject)Session.LoggedUser).Save();
			}

			unitBar.EditValueChanged += (se, e) =>
			{
				var bei = se as BarEditItem;
				if (bei == null) return;
				// Any EditValue that is not a Role sets CurrentUnit to null, and that null is
				// saved.
				Session.LoggedUser.CurrentUnit = bei.EditValue as Role;
				((IDbObject)Session.LoggedUser).Save();
			};
			// The initial selection mirrors CurrentUnit, which stays null when the user has no
			// units.
			unitBar.EditValue = Session.LoggedUser.CurrentUnit;
			unitBar.EditSettings = settings;
			return unitBar;
		}

		#endregion
	}
}
