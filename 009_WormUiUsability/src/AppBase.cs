/*
 * Starts a WPF desktop application behind a login dialog and also offers a console path with no
 * window. Init hooks exception logging, shows the optional splash and runs Login. Login's
 * LoginAttempt handler creates the database and user tables when needed, logs the user on, then
 * checks the licence, the caller's before-login handler, the session limit and the product
 * version, installing modules when the program is newer than the database. Start then builds the
 * main WindowHost with its menu buttons and status bar and runs the application, so Init must
 * succeed first because the menus read Session.LoggedUser. Double-clicking the user name in the
 * status bar re-enters Init in reinit mode to switch user. ProcessArgs parses command-line
 * options, logs on, syncs data or generates a report, and ends the process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Threading.Tasks;
using System.Transactions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Printing;
using DevExpress.XtraReports.UI;
using Mono.Options;
using Worm.Authentication;
using Worm.Provider;
using Worm.Settings;
using Worm.Tools;
using Worm.Ui.Core;
using Worm.Ui.Core.Product;
using Worm.Ui.Core.Reports;
using Worm.Ui.Usability.Forms;
using Worm.Ui.Wpf;
using Worm.Ui.Wpf.Controls;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.UiControls;
using Worm.Ui.Wpf.Views;
using FileDialog = Worm.Ui.Wpf.Forms.FileDialog;

namespace Worm.Ui.Usability
{
    /// <summary>
    ///     Klasa początkowa do aplikacji z uwierzytelnianiem użytkownika / Initial class for the app with user authentication
    /// </summary>
    public partial class AppBase : System.Windows.Application, INotifyPropertyChanged
    {
        #region Static Fields and Constants

        /// <summary>
        ///     Lista elementów menu paska narzędzi serii Admin / List of toolbar menu items in the Admin series.
        /// </summary>
        public static List<BarButtonItem> CustomMenuActions = new List<BarButtonItem>();

        /// <summary>
        ///     Lista elementów paska statusu / List of status bar elements
        /// </summary>
        public static List<BarItem> CustomStatusBarItems = new List<BarItem>();


        /// <summary>
        /// Window built by CreateMainWindow. InitializeStatusBar does nothing while it is null, and
        /// the user-switch handler rebuilds its status bar and tool lists through it.
        /// </summary>
        private static WindowHost _mainWindow;
        /// <summary>
        /// Set to true by the status-bar double-click. While it is true, Login disables the
        /// connection choice and routes each successful attempt through IsReinitSucceed. Only
        /// IsReinitSucceed clears it, after a switch to a different user passes all its checks.
        /// </summary>
        private static bool _isReinitialize;

        /// <summary>
        ///     Logo w pasku informacji / Logo in the info bar
        /// </summary>
        protected static BitmapSource Logo;

        /// <summary>
        ///     Okno startowe / Start window
        /// </summary>
        private static Window _splash;

        /// <summary>
        ///     Z czującik tego eventu w okienku logowania można dodać walidację logowania użytkownika / With the subscribe of this event in the login window, login validation can be added
        /// </summary>
        private static LoginEventHandler _beforeLogin;

        /// <summary>
        ///     Akcja wykonywana w trakcie uwierzytelniania użytkownika / Action performed during user authentication
        /// </summary>
        private static Action _duringLogin;

        /// <summary>
        ///     Akcja wykonywana zaraz po zalogowaniu użytkownika / Action performed immediately after the user logs in
        /// </summary>
        private static Action _afterLogin;

        /// <summary>
        ///     Akcja przeładowania widoków obiektów biznesowych. / Action reloading views of business objects.
        /// </summary>
        private static Action _reload;

        /// <summary>
        /// Copied from UiLoginWindow.Settings as soon as the login dialog closes, whether or not
        /// the login succeeded.
        /// </summary>
        public static SettingItem ConnectionSetting;

        /// <summary>
        /// Backing field for UserType. Setting the field directly would skip the copy into
        /// UserTemplateBase&lt;UserView&gt; done by the property setter.
        /// </summary>
        private static Type _userType;

        /// <summary>
        /// Assigned by Start before the main window is built. It is the binding source for the
        /// export button, and the Factory.Trace handler passes whether it is still null to Log.Add.
        /// </summary>
        public static AppBase Instance;

        /// <summary>
        /// Filled by UserAdapter on its first read, using the UserType of that moment. Changing
        /// UserType afterwards does not replace an adapter that already exists.
        /// </summary>
        private static TableAdapter _useAdapter;

        /// <summary>
        /// Filled by the AppHelper getter with a default BaseAppHelper on first read unless a
        /// caller assigned one earlier.
        /// </summary>
        private static BaseAppHelper _appHelperInstance;

        /// <summary>
        ///     Informacje o licencji w programie
        /// </summary>
        private static string _licenceInfo;

        /// <summary>
        /// Result of AppHelper.CreateDefaultUser from the last InitDatabase. When it is true, the
        /// login handler makes the user set a new password right after a successful logon.
        /// </summary>
        private static bool _defaultUserCreated;

        /// <summary>
        /// Przypina proces do konsoli (AttachConsole z kernel32.dll).
        /// </summary>
        /// <param name="processId">(-1) pozwala przypiąć tę aplikację do konsoli procesu nadrzędnego.</param>
        /// <returns> True, jeżeli przypięcie się powiodło.</returns>
        [DllImport("Kernel32.dll", SetLastError = false)]
        public static extern bool AttachConsole(int processId);

        #endregion

        #region Properties

        /// <summary>
        ///     Typ klasy uzytkownika (musi dziedziczyc IUser) / The type of the user class (must inherit IUser)
        /// </summary>
        public static Type UserType
        {
            get { return _userType; }
            set
            {
                _userType = value;
                // Keeps the user template's type in step with this property, so user views and
                // UserAdapter build the same class.
                UserTemplateBase<UserView>.UserType = _userType;
            }
        }

        /// <summary>
        ///     Adapter tabeli uzytkownikow / User adapter table
        /// </summary>
        public static TableAdapter UserAdapter => _useAdapter ?? (_useAdapter = Factory.GetTableAdapter(UserType));

        /// <summary>
        ///     Instancja obiektu wspomagającego aplikację. Można zsubskrybować jego metody aby nadpisać domyślne działanie.
        ///     The Instance of an object that supports the application. You can subscribe to its methods to override the default behavior.
        /// </summary>
        public static BaseAppHelper AppHelper
        {
            // Lazy default: assigning AppHelper before its first read means the default
            // BaseAppHelper is never created. Login, InitDatabase and ProcessArgs all call through
            // this property.
            get => _appHelperInstance ?? (_appHelperInstance = new BaseAppHelper());
            set => _appHelperInstance = value;
        }

        /// <summary>
        ///     True, jeżeli zalogowany użytkownik jest administratorem. / True if the logged-in user is an administrator.
        /// </summary>
        private static bool IsAdminLogged => Session.LoggedUser != null && Session.LoggedUser.IsInSystemRole;

        #endregion

        #region public bool IsListOpened

        /// <summary>
        ///     True, jeżeli lista otwarta. / True if the list opened.
        /// </summary>
        public bool IsListOpened
            => Worm.Ui.Wpf.Views.UiView.CurrentView != null && Worm.Ui.Wpf.Views.UiView.CurrentView.DataGridControl != null;

        #endregion

        #region Ustawienie okna powitalnego / Setting the welcome window

        /// <summary>
        /// Only stores the window. Init shows it, Login hides it while the login dialog is up, Init
        /// shows it again after a first successful login, and the main window's Loaded event closes
        /// it. Null is allowed, because every use is null-checked.
        /// </summary>
        public static void SetSplashScreen(Window splashScreen)
        {
            _splash = splashScreen;
        }

        #endregion

        #region Ustawienie akcji zarządzającej przeładowaniem widoków / Setting the action to manage view reloading

        /// <summary>
        /// Ustawia akcję zarządzającą przeładowaniem widoków obiektów biznesowych.
        /// Zdarza się to w trakcie przelogowywania użytkownika.
        /// </summary>
        /// <param name="reloadAction"></param>
        public static void SetReloadAction(Action reloadAction)
        {
            // The stored action runs only when a user switch ends with a different login name. It
            // runs before menus and the status bar are rebuilt.
            _reload = reloadAction;
        }

        #endregion

        #region Uruchamianie aplikacji w oknie z zakładkami - Run the application in a tabbed window

        /// <param name="beforeLogin"> Ten zdarzenie pozwala zawalidować użytkownika i ustawić VisibilityName </param>
        /// <param name="duringLogin"> Ta akcja ma idealnie nadawac się na odczytywanie Worm.Settings.SettingItem-ów, gdyż w tym czase toczy się uwierzytelnianie tasks. Może być null. </param>
        /// <param name="afterLogin"> Ta akcja jest wykonywana po logowaniu, gdy sesja ustawiona. </param>
        /// <returns> True, jeżeli inicjalizacja przebiegła pomyślnie. </returns>
        public static bool Init(LoginEventHandler beforeLogin, Action duringLogin, Action afterLogin)
        {
            #region subskrybcje wyjątków / exception subscriptions

            // Hooked before login starts, so exceptions raised by the dispatcher and Factory.Trace
            // messages from the login process are already logged.
            SubscribeExceptionsHandler(); // Subskrypcja nieobsłużonych wyjątków.

            #endregion

            // Turns off the threading-problems detection of the DevExpress grid controller for the
            // whole process before any grid is created.
            DXGridDataController.DisableThreadingProblemsDetection = true;
            // The private overload with isReinit false also shows the splash and runs module and
            // event initialization once the login succeeds.
            var result = Init(beforeLogin, duringLogin, afterLogin, false);
            // Hooked only after the login dialog has closed, so this AppDomain-wide handler does
            // not cover the login itself.
            AppDomain.CurrentDomain.UnhandledException += OnAppDomainUnhandledException;
            return result;
        }

        private static void SubscribeExceptionsHandler()
        {
            // Dispatcher.CurrentDispatcher belongs to the calling thread, so Init has to be called
            // on the UI thread for both the handler and the captured uiDispatcher to target the
            // window thread.
            Dispatcher.CurrentDispatcher.UnhandledException += WpfProvider.DispatcherOnUnhandledException;
            var uiDispatcher = Dispatcher.CurrentDispatcher;
            // Factory.Trace may be raised from any thread. BeginInvoke queues the logging on the
            // captured UI dispatcher without blocking the thread that raised it.
            Factory.Trace += (s, e) =>
            {
                uiDispatcher.BeginInvoke(
                    DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        WaitWindow.ResetLongOperations();
                        // The connection is checked again on every trace message. The flag is
                        // false when no provider has been set yet.
                        var isConnected = Factory.Provider != null && Factory.Provider.CheckConnection().Succeed;
                        Log.Add(e.Result, Instance == null, isConnected);
                    }));
            };
        }

        private static void OnAppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is only turned into text and logged as an error Result. Nothing here
            // stops the runtime from ending the process.
            Log.Add(new Result().AddError(e.ExceptionObject.ToString()));
        }

        /// <summary>
        /// On the first run the splash is shown before the login dialog and again after success
        /// while modules and events initialize. With isReinit true both are skipped, so
        /// WormModule.InitModules and InitEvents run once per process. _afterLogin is replaced on
        /// every call, and the return value is Login's.
        /// </summary>
        private static bool Init(LoginEventHandler beforeLogin, Action duringLogin, Action afterLogin, bool isReinit)
        {
            if (!isReinit)
            {
                ShowSplash();
            }

            _afterLogin = afterLogin;

            if (Login(beforeLogin, duringLogin))
            {
                if (!isReinit)
                {
                    ShowSplash();
                    Log.Add(WormModule.InitModules());
                    InitEvents();
                }

                return true;
            }

            return false;
        }

        private static void ShowSplash()
        {
            // Does nothing when no splash was set through SetSplashScreen.
            _splash?.Show();
        }

        /// <summary>
        ///     Uruchamia główne okno aplikacji.
        /// </summary>
        /// <param name="applicationTitle">Tytuł programu. Informacja dla użytkownika o programie.</param>
        /// <param name="licenceBarText">Tekst w pasku dolnym dotyczący licencji.</param>
        public static void Start(string applicationTitle, string licenceBarText = null)
        {
            // WPF allows one Application object per AppDomain, so Start can run only once per
            // process.
            var appBase = new AppBase();
            Instance = appBase;
            // The resource dictionary is merged before CreateMainWindow, so its resources are
            // already available while the window and its status bar are built.
            appBase.Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("/Worm.Ui.Usability;component/Resources.xaml", UriKind.Relative)
            });
            // Init must have logged a user on first: CreateMenuActions casts Session.LoggedUser,
            // and InitializeStatusBar reads it.
            var w = CreateMainWindow(applicationTitle, licenceBarText);
            // Run blocks until the application shuts down.
            appBase.Run(w);
        }

        #endregion

        #region Logowanie do systemu / System logging

        /// <summary>
        ///     Okno z logowaniem / The logging window
        /// </summary>
        /// <returns> True jeżeli logowanie zakończono sukcesem / True if logging completed successfully. </returns>
        internal static bool Login(LoginEventHandler onBeforeLogin, Action onDuringLogin)
        {
            // A new dialog is built on every call, so a user switch starts from a fresh form.
            var loginForm = new UiLoginWindow();
            // During a user switch the connection combo is disabled, so the new user logs on to
            // the same database as the current session.
            if (_isReinitialize)
            {
                loginForm.settingsCombo.IsEnabled = false;
            }

            // Runs once per login attempt. Each step stops at the first failure through
            // SetLoginMessage, which writes the messages into args and logs out the session
            // InitDatabase opened. Order matters: database and logon first, then licence, caller
            // validation, session limit and product version.
            loginForm.LoginAttempt += (se, args) =>
            {
                // 0) Inicjalizuj bazę danych
                var result = new Result();
                // InitDatabase already logs the user on, so every failure after this point has a
                // session to close.
                if (!InitDatabase(result, args))
                {
                    SetLoginMessage(args, result);
                    return;
                }

                // 2.1) Sprawdza licencję.
                var licenceResult = AppHelper.CheckLicence();
                // licenceResult.Data is also read further down, cast to bool?, as the
                // not-warranted flag for InitProduct.
                if (licenceResult.Fail)
                {
                    SetLoginMessage(args, licenceResult);
                    return;
                }

                if (onBeforeLogin != null)
                {
                    // The handler is saved only when one is given. A user switch passes the saved
                    // handler back in, so later attempts validate the same way.
                    _beforeLogin = onBeforeLogin;
                    _beforeLogin(se, args); // Walidacja przed logowaniem.
                    // The handler reports through args.Result. Appending it lets a failure from
                    // the handler stop the login.
                    result.Append(args.Result);
                    if (result.Fail)
                    {
                        SetLoginMessage(args, result);
                        return;
                    }
                }

                // The licence and the handler set the seat count after InitDatabase opened this
                // session, so the session is held to it here.
                result.Append(Session.CheckMaxSessions());
                if (result.Fail)
                {
                    SetLoginMessage(args, result);
                    return;
                }

                // The (bool?) cast needs licenceResult.Data to be null or a bool. Any other type
                // throws InvalidCastException inside the handler.
                result.Append(InitProduct((bool?)licenceResult.Data));
                if (result.Fail)
                {
                    SetLoginMessage(args, result);
                    return;
                }

                // Set before IsReinitSucceed, because that method may return false for a
                // re-entered current user and leave LoginSucceed as true.
                args.LoginSucceed = true;
                if (_isReinitialize)
                {
                    // An early return here skips the success log entry, the password checks and
                    // the logout in the else branch below.
                    if (!IsReinitSucceed(args)) return;
                }

                // With a Succeed result and LoginSucceed already true, this keeps true. A failure
                // in either one gives false.
                args.LoginSucceed = result.Succeed && args.LoginSucceed;
                // logOut is false so the session opened in InitDatabase stays open. Info messages
                // still reach the dialog text.
                SetLoginMessage(args, result, false);

                if (args.LoginSucceed)
                {
                    ApplicationLog.Create("Użytkownik " + args.LoginName + " zalogował się do systemu!");
                    // The cast requires the logged user object to implement ILorvirixUser as well
                    // as IUser. Integrated users skip the password policy check and the
                    // default-password prompt.
                    if (!((ILorvirixUser)Session.LoggedUser).IsIntegrated)
                    {
                        // If the typed password fails the policy and the user cancels the change
                        // window, the user is logged out and the session limit is reset.
                        CheckPasswordRequirements(args);
                        if (_defaultUserCreated)
                        {
                            // Runs only after the policy check, and only when InitDatabase created
                            // the default user during this attempt.
                            SetDefaultUserPassword();
                        }
                    }
                }
                else
                {
                    // SetLoginMessage was called without logOut, so the session is closed here.
                    // int.MaxValue clears the session limit applied for this login.
                    UserLogOut();
                    Session.MaxSessions = int.MaxValue;
                    // args.Message is logged as an error even when it is empty.
                    Log.Add(args.Message, ResultMessageType.SaveOrDeleteError, false);
                }
            };

            // Hidden rather than closed, so Init can show it again after a successful login.
            _splash?.Hide();

            if (onDuringLogin != null)
            {
                // A null argument keeps the action saved earlier, so a user switch still runs it.
                _duringLogin = onDuringLogin;
            }

            if (_duringLogin != null)
            {
                // Runs on a thread-pool thread while the modal dialog is open. The returned Task
                // is not awaited, so any exception in the action is not observed here.
                Task.Run(() => { _duringLogin(); });
            }

            // ShowDialog blocks until the dialog closes and returns a nullable bool.
            var result = loginForm.ShowDialog();

            ConnectionSetting = UiLoginWindow.Settings;
            // Runs whenever the dialog closes, including after a cancel or a failed attempt.
            _afterLogin?.Invoke();
            // Needs both an affirmative dialog result and a logged user, so closing the dialog
            // after a failed attempt returns false.
            return result != null && (bool)result && Session.IsUserLogged;
        }

        private static void SetDefaultUserPassword()
        {
            // Used only after the default user was created: the old password is not asked for and
            // the change is mandatory. Closing the window without confirming logs the user out and
            // clears the session limit.
            var setPasswordWindow = new SetPasswordWindow((ILorvirixUser)Session.LoggedUser)
            {
                Owner = WindowHost.Instance,
                IsOldPasswordRequired = false,
                RequireChange = true
            };
            if (setPasswordWindow.ShowDialog() != true)
            {
                UserLogOut();
                Session.MaxSessions = int.MaxValue;
            }
        }

        private static void SetLoginMessage(LoginEventArgs args, Result result, bool logOut = true)
        {
            // Joins every message text, infos included, one per line. For example an error plus an
            // info gives two lines.
            args.Message = string.Join(Environment.NewLine, result.Messages.Select(me => me.Text));
            if (result.Fail)
            {
                // args.Result is set only on failure, so a successful attempt keeps whatever the
                // handler stored there.
                args.Result = result;
            }

            // logOut is true by default. The success path passes false to keep the session.
            if (logOut)
            {
                UserLogOut();
            }
        }

        private static void CheckPasswordRequirements(LoginEventArgs args)
        {
            // Checks the password just typed, or the default credential that InitDatabase wrote
            // into args.
            if (UiHelper.PasswordRequirement.Validate(args.Password).Fail)
            {
                UiMessageBox.Show("Twoje hasło nie spełnia wymagań polityki haseł, " + Environment.NewLine +
                                  "przed zalogowaniem musisz zmienić hasło.", "Musisz zmienić hasło",
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                // Cancelling the change window logs the user out and clears the session limit, so
                // the login check that follows finds no logged user.
                var changePasswordWindow = new ChangePasswordWindow((ILorvirixUser)Session.LoggedUser)
                {
                    Owner = WindowHost.Instance
                };

                if (changePasswordWindow.ShowDialog() != true)
                {
                    UserLogOut();
                    Session.MaxSessions = int.MaxValue;
                }
            }
        }

        /// <summary>
        /// Makes the database usable and logs the user on, writing errors into result. It returns
        /// false at the first step that fails, so callers need only the bool and the messages
        /// already in result.
        /// </summary>
        private static bool InitDatabase(Result result, LoginEventArgs args)
        {
            var dbProvider = Factory.Provider;
            // A missing database is created only when AppHelper.AllowCreateDb allows it. Otherwise
            // an error is added.
            if (!dbProvider.DatabaseExists())
            {
                var msg = "Baza danych '" + dbProvider.ConnectParams.Database + "' nie istnieje.";
                if (AppHelper.AllowCreateDb)
                {
                    var createDatabaseResult = UiMessageBox.Show(msg + " Czy chcesz ją utworzyć?", "Brak bazy danych",
                        MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    if (createDatabaseResult == MessageBoxResult.Cancel)
                    {
                        // Cancel returns false with no message in result, so the dialog gets an
                        // empty message.
                        return false;
                    }

                    // Choosing No adds nothing to result, so the steps below still run.
                    if (createDatabaseResult == MessageBoxResult.Yes)
                    {
                        WaitWindow.BeginLongOperation("Tworzenie bazy danych");
                        result.Append(dbProvider.CreateDatabase());
                        // The wait window is ended after CreateDatabase whatever its result.
                        WaitWindow.EndLongOperation();
                    }
                }
                else
                {
                    result.AddError(msg);
                }
            }

            if (result.Fail)
            {
                return false;
            }

            // The result of this connection check is discarded.
            Factory.Provider.CheckConnection();

            // 1.1) Ustawia wszystkie niestandardowe schematy tabeli.
            AppHelper.SetCustomSchemas();

            // 1.2) Inicjalizuje najważniejsze tabele bazodanowe.
            var authenticationModule = new AuthenticationModule(true);
            // The user table is created before the authentication module's other tables, as the
            // existing note says.
            var userTable = UserAdapter;
            // Trzeba najpierw  utworzyć tabelę użytkownika dla modułu Logowania, bo inne tabele zależą od utworzenia użytkownika.
            if (!(IsTableReady(userTable)))
            {
                result.Append(userTable.CreateTable());
            }

            // Tabele zależne od tabeli użytkownika.
            foreach (var table in authenticationModule.RegisteredAdapters.Where(t => !IsTableReady(t)))
            {
                // Only adapters that are missing or not up to date, as judged by IsTableReady, are
                // created. Their results pile up in result and are checked together below.
                result.Append(table.CreateTable());
            }

            // 1.4) Tworzy domyślnego użytkownika.
            _defaultUserCreated = AppHelper.CreateDefaultUser(result);
            // When a default user was just created, its credentials replace whatever was typed, so
            // the logon below uses them.
            if (_defaultUserCreated)
            {
                var cred = AppHelper.GetDefaultCredential();
                args.LoginName = cred.User;
                args.Password = cred.Password;
            }

            if (result.Fail)
            {
                return false;
            }

            // 1.5) Logowanie użytkownika / User log on
            UserLogOn(result, args);
            // result.Data now holds the logon's data.
            if (result.Fail)
            {
                return false;
            }

            // The product record is created here only when its table is missing. Otherwise
            // InitProduct compares versions later in the login handler.
            if (!Product.Adapter.TableExists())
            {
                CreateDefaultProduct(result);
            }

            return result.Succeed;
        }

        /// <summary>
        /// Creates the Product and ProductSetup tables and saves a product row for the entry
        /// assembly. Every result is appended, and none stops the steps that follow.
        /// </summary>
        private static void CreateDefaultProduct(Result result)
        {
            result.Append(Product.Adapter.CreateTable());
            result.Append(ProductSetup.Adapter.CreateTable());

            var product = Product.GetOrCreate(Assembly.GetEntryAssembly());
            var ver = new Version(product.AssemblyVersion.Major,
                product.AssemblyVersion.Minor,
                product.AssemblyVersion.Build);

            product.Version = ver;
            result.Append(product.Save());
        }

        /// <summary>
        /// A fresh user object from UserAdapter does the logon. Null login or password become empty
        /// strings before LogOn. createSession is passed straight to LogOn, and IsReinitSucceed
        /// passes false. The logon's Data is copied into result.Data, which IsReinitSucceed casts
        /// to IUser.
        /// </summary>
        private static void UserLogOn(Result result, LoginEventArgs args, bool createSession = true)
        {
            var authUser = (IUser)UserAdapter.CreateObject(); // Uprawnienia admina / Admin privileges

            var login = args.LoginName ?? "";
            var password = args.Password ?? "";
            var logResult = authUser.LogOn(login, password, createSession);
            result.Append(logResult);
            result.Data = logResult.Data;
        }

        /// <summary>
        ///     Wylogowywanie użytkownika z systemu. / User logout from the system.
        /// </summary>
        private static void UserLogOut()
        {
            // Logs out through a new user object, the same way UserLogOn logs on.
            var authUser = (IUser)UserAdapter.CreateObject(); // Uprawnienia admina / Admin privileges
            authUser.LogOut();
        }

        /// <summary>
        /// Runs the pre-framework fixer and then installs the modules inside a wait window.
        /// CanInstallModules adds an error on each refusal, so a caller sees a failing result
        /// whenever nothing was installed.
        /// </summary>
        private static void InstalModules(Result result, CheckVersionResult verComparer)
        {
            if (!CanInstallModules(result, verComparer))
            {
                return;
            }

            WaitWindow.BeginLongOperation("Aktualizacja bazy danych");
            RunPreFixer(result, verComparer);
            if (result.Succeed)
            {
                result.Append(WormModule.InstallModules());
            }

            WaitWindow.EndLongOperation();
        }

        private static bool CanInstallModules(Result result, CheckVersionResult verComparer)
        {
            // Equal versions mean the table structure is behind. Otherwise the text compares
            // versions with ToString(3), for example program 2.6.0 against database 2.5.3.
            var message = verComparer.AreVersionsEquals
                ? "Struktura bazy danych jest niezgodna ze schematem programu."
                : "Wersja programu (" + verComparer.AppVersion.ToString(3) +
                  ") jest nowsza niż wersja bazy danych (" + verComparer.DbVersion.ToString(3) + ").";
            // Only a user in the system role may update. Session.LoggedUser is set here because
            // InitDatabase logged on before InitProduct runs.
            if (!Session.LoggedUser.IsInSystemRole)
            {
                result.AddError(message + " Skontaktuj się z administratorem.");
                return false;
            }

            // Another open session blocks the update, which avoids changing the schema under other
            // users.
            if (AreUsersLogged(result, message))
            {
                return false;
            }

            var dialogResult = UiMessageBox.Show(message + " Czy aktualizować bazę?",
                "Nieaktualna bazy danych " + Factory.Provider.ConnectParams.Database,
                MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (dialogResult != MessageBoxResult.Yes)
            {
                result.AddError("Baza danych jest nieaktualna");
                return false;
            }

            return true;
        }

        private static bool AreUsersLogged(Result result, string message)
        {
            // Loads every session, this one included, so a count of one means only the current
            // session is open.
            var sessions = Session.All().Load();
            if (sessions.Count <= 1)
            {
                return false;
            }

            // Lists the other sessions as "login (machine)" for the message below.
            var users = sessions.Where(s => s.Id != Session.Current.Id).Select(s =>
                GetUser(s.UserId).LoginName + " (" + s.MachineName + ")");
            UiMessageBox.Show(
                message + Environment.NewLine +
                "W tej chwili aktualizacja bazy danych jest niemożliwa, bo krzystają z niej inni użytkownicy." +
                Environment.NewLine + string.Join(", ", users),
                "Zalogowani użytkownicy", MessageBoxButton.OK, MessageBoxImage.Hand);
            result.AddError("W tej chwili aktualizacja bazy danych jest niemożliwa, bo krzystają z niej inni użytkownicy.");
            return true;
        }

        /// <summary>
        /// CheckMinVersion runs first. Run is skipped when the database version is below what the
        /// fixer accepts.
        /// </summary>
        private static void RunPreFixer(Result result, CheckVersionResult verComparer)
        {
            var fixer = new PreFrameworkFixer();
            result.Append(fixer.CheckMinVersion(verComparer.DbVersion));

            if (result.Succeed)
            {
                result.Append(fixer.Run(verComparer.DbVersion));
            }
        }

        /// <summary>
        /// Returns null when the adapter's object is not an IUser. Otherwise loads it by id through
        /// IDbObject.
        /// </summary>
        private static IUser GetUser(int userId)
        {
            if (!(UserAdapter.CreateObject() is IUser result))
            {
                return null;
            }

            ((IDbObject)result).Load(userId);
            return result;
        }

        #endregion

        #region Okno / Window

        /// <summary>
        ///     Okno zawiera w sobie TabControl z listą zakładek
        /// </summary>
        /// <param name="applicationTitle"> Tytuł aplikacji / Application title  </param>
        /// <param name="licenceBarText"> Informacja o licencji w programie / Information about the license in the program </param>
        /// <returns> MainWindow  </returns>
        private static WindowHost CreateMainWindow(string applicationTitle, string licenceBarText = null)
        {
            // Needs a logged user, because CreateMenuActions and InitializeStatusBar read
            // Session.LoggedUser.
            _mainWindow = new WindowHost(applicationTitle);
            _mainWindow.ViewChanged += MainWindowOnViewChanged;
            CreateMenuActions();
            if (_splash != null)
            {
                // The splash stays up until the main window has loaded, and is then closed.
                _mainWindow.Loaded += (se, a) => { _splash.Close(); }; // Zamkniecie okna startowego
            }

            InitializeStatusBar(licenceBarText);
            return _mainWindow;
        }

        private static void MainWindowOnViewChanged(object sender)
        {
            // Raises PropertyChanged for IsListOpened, so the export button's IsEnabled binding is
            // read again whenever the view changes.
            Instance.OnPropertyChanged("IsListOpened");
        }

        #endregion

        #region Menu Actions

        /// <summary>
        ///     Przyciski Menu (Akcje i Administracja) / Menu buttons (Actions and Administration)
        ///     Aby dodac przycisk wystarczy w programie dodać go do AppBase.CustomMenuActions.
        ///     To add a button, just add it to AppBase.CustomMenuActions in the program.
        /// </summary>
        private static void CreateMenuActions()
        {
            // The lists are cleared so a re-login rebuilds them for the new user.
            WindowHost.ToolButtons.Clear();
            WindowHost.AdminToolButtons.Clear();

            // Integrated users get no change-password button, matching the skipped password checks
            // at login.
            if (!((ILorvirixUser)Session.LoggedUser).IsIntegrated)
            {
                WindowHost.ToolButtons.Add(UiBarManager.CreateButton("Zmień hasło...", "const",
                    OpenChangePassword, "paramEdit", "Otwiera okno zmiany hasła dla zalogowanego użytkownika"));
            }

            WindowHost.ToolButtons.Add(UiBarManager.CreateButton("Przywróć pozycje okien",
                "const", ResetWindowsState, "refresh",
                "Przywraca domyślny rozmiar i położenie okien"));

            // Eksport danych
            var exportAll = UiBarManager.CreateButton("Eksport danych...", "const", ExportXml,
                "dbexport");
            // The export button is enabled only while the current view has a data grid. Instance
            // is the binding source, so Start sets it before calling CreateMainWindow.
            exportAll.SetBinding(ContentElement.IsEnabledProperty,
                new System.Windows.Data.Binding("IsListOpened")
                {
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Source = Instance
                });

            // Import danych
            var importAll = UiBarManager.CreateButton("Import danych...", "const", ImportXml,
                "dbimport");

            // Import and export share one "Xml" submenu on the tool bar.
            var groupImportExport = new BarSubItem { Content = "Xml", Name = "bsXml" };
            groupImportExport.ItemLinks.Add(exportAll);
            groupImportExport.ItemLinks.Add(importAll);
            WindowHost.ToolButtons.Add(groupImportExport);


            // Actions Admina / Admins Actions
            if (IsAdminLogged)
            {
                // These four buttons are added only when Session.LoggedUser is in the system role.
                WindowHost.AdminToolButtons.Add(UiBarManager.CreateButton("Projektant kontrolek Uit...",
                    "const", OpenDesignerUit, "reportDesigner"));
                WindowHost.AdminToolButtons.Add(UiBarManager.CreateButton("Zarządzaj wtyczkami...",
                    "const", OpenPluginsWindow, "plugin"));
                WindowHost.AdminToolButtons.Add(UiBarManager.CreateButton("Blokady...", "const",
                    OpenLocksWindow, "editPositionBlock"));
                WindowHost.AdminToolButtons.Add(UiBarManager.CreateButton("Polityka haseł...",
                    "const", OpenPasswordReqWindow, "panelForUser"));
            }

            // Custom actions join the admin list for every user, whether or not IsAdminLogged
            // holds.
            foreach (var pair in CustomMenuActions)
            {
                WindowHost.AdminToolButtons.Add(pair);
            }
        }

        private static void OpenChangePassword()
        {
            var changePasswordWindow = new ChangePasswordWindow((ILorvirixUser)Session.LoggedUser)
            { Owner = WindowHost.Instance };
            changePasswordWindow.ShowDialog();
        }

        private static void OpenPasswordReqWindow()
        {
            var passwordRequirementWindow = new PasswordRequirementWindow { Owner = WindowHost.Instance };
            passwordRequirementWindow.ShowDialog();
        }

        private static void OpenPluginsWindow()
        {
            var pluginsWindow = new PluginsWindow { Owner = WindowHost.Instance };
            pluginsWindow.ShowDialog();
        }

        private static void OpenLocksWindow()
        {
            var locksWindow = new LocksWindow { Owner = WindowHost.Instance };
            locksWindow.ShowDialog();
        }

        private static void ImportXml()
        {
            var fileDialog = FileDialog.Open("Pliki XML|*.xml");
            // Closing the file dialog without a file leaves the database untouched.
            if (fileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            var path = fileDialog.FileName;

            var tryLoadResult = new Result();
            // Load reports into tryLoadResult. A failed load is logged and nothing is saved.
            var dbXmlReader = DbXmlReader.Load(path, tryLoadResult);
            if (tryLoadResult.Fail)
            {
                Log.Add(tryLoadResult, true);
                return;
            }

            Result saveResult;
            // The import runs in a new transaction at ReadUncommitted. Complete is called only
            // when Save succeeds, so a failed save is not committed.
            using (var trans = Factory.Provider.CreateTransactionScope(TransactionScopeOption.RequiresNew,
                       IsolationLevel.ReadUncommitted))
            {
                saveResult = dbXmlReader.Save();
                if (saveResult.Succeed)
                {
                    saveResult.AddInfo(string.Format("Pomyślnie zaimportowano {0} obiektów.",
                        dbXmlReader.ObjectsCount));
                    trans.Complete();
                }
            }

            // The save result is logged whether the import succeeded or failed.
            Log.Add(saveResult, true);
        }

        private static void ExportXml()
        {
            new ExportXmlWindow(WindowHost.Instance).ShowDialog();
        }

        #endregion

        #region StatusBar

        /// <summary>
        ///     Pasek statusu na dole / Status bar on the bottom
        /// </summary>
        private static void InitializeStatusBar(string licenceInfo = null)
        {
            // Does nothing before CreateMainWindow has set _mainWindow.
            if (_mainWindow == null)
            {
                return;
            }

            // A null argument keeps the stored text, so the rebuild after a user switch still
            // shows what Start passed in.
            if (licenceInfo != null)
            {
                _licenceInfo = licenceInfo;
            }

            // Shows the product name with the entry assembly's full version, and the Logo set by a
            // subclass, if any.
            var appInfo = new BarStaticItem()
            {
                Content = System.Windows.Forms.Application.ProductName + " " + Assembly.GetEntryAssembly().GetName().Version,
                Glyph = Logo
            };
            // The connection is checked once while the item is built. The text shows
            // server\database or a no-connection note, and is not updated later.
            var dbInfo = new BarStaticItem()
            {
                Glyph = new BitmapImage(new Uri("pack://application:,,,/Resources/database.png")),
                Content = Factory.Provider.CheckConnection().Succeed
                    ? Factory.Provider.ConnectParams.Server + "\\" + Factory.Provider.ConnectParams.Database
                    : "Brak połączenia z bazą danych!"
            };
            var userInfo = new BarStaticItem();

            // Without a logged user the item stays empty and has no double-click handler, so
            // switching user is not offered.
            if (Session.IsUserLogged)
            {
                userInfo.Glyph = new BitmapImage(new Uri("pack://application:,,,/Resources/user.png"));
                userInfo.Content = Session.LoggedUser.LoginName;
                // A double-click runs UserInfoOnItemDoubleClick, which switches user.
                userInfo.ItemDoubleClick += UserInfoOnItemDoubleClick; // mozliwosc zmiany uzytkownika
            }

            // An empty or null licence text shows the demo-version label.
            var licenceItem = new BarStaticItem() {Content = string.IsNullOrEmpty(_licenceInfo) ? "Wersja demonstracyjna" : _licenceInfo};

            _mainWindow.statusBar.UseWholeRow = DevExpress.Utils.DefaultBoolean.True;
            _mainWindow.statusBar.ItemLinks.Add(appInfo).BarItemDisplayMode = BarItemDisplayMode.ContentAndGlyph;
            _mainWindow.statusBar.ItemLinks.Add(dbInfo).BarItemDisplayMode = BarItemDisplayMode.ContentAndGlyph;
            _mainWindow.statusBar.ItemLinks.Add(userInfo).BarItemDisplayMode = BarItemDisplayMode.ContentAndGlyph;
            _mainWindow.statusBar.ItemLinks.Add(licenceItem).BarItemDisplayMode = BarItemDisplayMode.ContentAndGlyph;

            // Custom items follow the four standard ones, in list order.
            CreateCustomStatisBarItems();
        }

        /// <summary>
        /// Switches user without restarting. The old user and id are read before Init, because the
        /// login attempt replaces or closes the session. The sender is the status item to relabel.
        /// </summary>
        private static void UserInfoOnItemDoubleClick(object sender, ItemClickEventArgs itemClickEventArgs)
        {
            // Logowanie innego uzytkownika
            var old = Session.LoggedUser;
            var id = ((IDbObject)old).Id;
            _isReinitialize = true;
            var barItem = (BarStaticItem)sender;
            // Init with isReinit true skips the splash and module setup. It returns true only when
            // the dialog confirms and a user is logged in.
            if (Init(_beforeLogin, _duringLogin, _afterLogin, true))
            {
                // The views, menus, status bar and host are rebuilt only when the login name
                // really changed.
                if (Session.LoggedUser.LoginName != old.LoginName)
                {
                    WaitWindow.BeginLongOperation("Trwa przelogowywanie użytkownika.");
                    _reload?.Invoke();
                    CreateMenuActions();
                    // Null arguments make the current view rebuild its tools popup with the new
                    // tool lists.
                    WindowHost.Instance.CurrentViewHolder?.BsToolsOnPopup(null, null);
                    // Removes every status item, the standard ones included, so
                    // InitializeStatusBar can add them all again without duplicates.
                    ClearStatusBarCustomActions();
                    InitializeStatusBar();
                    _mainWindow.ReloadWindowHost();

                    barItem.Content = Session.LoggedUser.LoginName;
                    // Opens a new tab panel for the new user, since IsReinitSucceed closed the
                    // open document panels.
                    _mainWindow.BtnNewTabPanelOnClick(null, null);
                    WaitWindow.EndLongOperation();
                }
            }
            else
            {
                // A cancelled or failed switch logged the session out, so a session is created
                // again for the previous user's id.
                Session.Create(GetUser(id));
                barItem.Content = Session.LoggedUser?.LoginName;
            }
        }

        /// <summary>
        /// Usuwa z okna z paskiem statusów dodane elementy oraz łączniki.
        /// </summary>
        private static void ClearStatusBarCustomActions()
        {
            // Items are copied into an array first, because ItemLinks is cleared on the next line.
            var barItems = _mainWindow.statusBar.ItemLinks.OfType<BarItemLink>().Select(il => il.Item).Where(it => it != null).ToArray();

            _mainWindow.statusBar.ItemLinks.Clear(); // usunięcie wszystkich powiązań

            // usunięcie wszystkich elementów
            foreach (var item in barItems)
            {
                // Each item loses its links and is then removed from the bar manager, so items
                // listed in CustomStatusBarItems can be linked again afterwards.
                item.Links.Clear();
                Worm.Ui.Wpf.WindowHost.Instance.BarManager.Items.Remove(item);
            }
        }

        /// <summary>
        /// Metoda służy do tworzenia na pasku statusu informacji.
        /// </summary>
        private static void CreateCustomStatisBarItems()
        {
            foreach (var it in CustomStatusBarItems)
            {
                // Each item is linked with content and glyph, the same as the standard status
                // items.
                _mainWindow.statusBar.ItemLinks.Add(it).BarItemDisplayMode = BarItemDisplayMode.ContentAndGlyph;
            }
        }

        #endregion

        #region Product

        /// <summary>
        /// Compares the entry assembly with the version stored in the database. Unknown version:
        /// the product row is saved. Program newer (say 2.6.0 against 2.5.3): modules are installed
        /// and the product is updated, unless isNotWarranted is true. Program older: an error is
        /// returned. Equal versions with outdated module tables: modules are installed.
        /// </summary>
        private static Result InitProduct(bool? isNotWarranted)
        {
            var entryAssembly = Assembly.GetEntryAssembly();
            var verComparer = Product.CheckVersion(entryAssembly);
            var result = new Result();
            if (verComparer.IsAppOrDbUnknown)
            {
                // The result of this Save is not added to result.
                Product.GetOrCreate(entryAssembly).Save();
            }
            else if (verComparer.IsAppNewerThanDb)
            {
                // Only an explicit true blocks the update. Null or false lets it go ahead.
                if (isNotWarranted == true)
                {
                    return result.AddError("Ta wersja programu nie jest już objęta gwarancją. Nie można dokonać aktualizacji.");
                }
                InstalModules(result, verComparer);
                if (result.Succeed)
                {
                    // The stored product version is updated only after the modules installed
                    // without error.
                    result.Append(Product.UpdateProduct(entryAssembly));
                }

                return result;
            }
            else if (verComparer.IsAppOlderThanDb)
            {
                var product = Product.GetOrCreate(entryAssembly);
                // The error quotes the version stored for the product.
                return new Result().AddError("Wersja produktu jest nieaktualna. Zaktualizuj do wersji '" +
                                             product.Version + "'");
            }
            else if (verComparer.AreVersionsEquals && !WormModule.AreModulesTablesUpToDate())
            {
                InstalModules(result, verComparer);
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Reading the access-control list is the test: only UnauthorizedAccessException turns into
        /// false, and other exceptions, such as a missing folder, are not caught here.
        /// </summary>
        public static bool HasAccessToFolder(string folderPath)
        {
            try
            {
                var _ = Directory.GetAccessControl(folderPath);
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        ///     Odpowiedzialny za walidację ponownego logowania do systemu. / Responsible for validating re-login to the system.
        /// </summary>
        /// <param name="args"> Argumenty logowania </param>
        /// <returns> True jeżeli walidacja przebiegła pomyślnie. / True if the validation was successful. </returns>
        private static bool IsReinitSucceed(LoginEventArgs args)
        {
            // Called from the login handler after a successful logon during a user switch. It
            // returns false to stop the handler without its success steps.
            if (Session.LoggedUser == null)
                return false;

            // Wyszukaj użytkownika i prób zalogować
            var result = new Result();
            // createSession is false here, so LogOn only checks the credentials while the current
            // session's user stays in place for the comparison below.
            UserLogOn(result, args, false);
            if (result.Succeed)
            {
                // Set before the checks below, so a false return for the same login name still
                // leaves LoginSucceed as true.
                args.LoginSucceed = true;
                // Poprzedni użytkownik jest taki sam
                if (((IUser)result.Data).LoginName == Session.LoggedUser.LoginName)
                {
                    // Re-entering the current login name returns false, and the click handler then
                    // makes no change.
                    return false;
                }

                // Closes the open document panels first. If any panel is still open afterwards,
                // the switch stops.
                _mainWindow.CloseDocumentPanels();
                if (_mainWindow.HasOpenedDocumentPanels)
                {
                    return false;
                }

                // The reinit flag and the log are cleared only when a different user will take
                // over.
                _isReinitialize = false;
                Log.ClearLog();
            }
            else
            {
                // A failed logon copies its messages into args for the login dialog.
                args.LoginSucceed = result.Succeed;
                args.Message = string.Join(Environment.NewLine, result.Messages.Select(me => me.Text));
                return false;
            }

            return true;
        }

        private static void InitEvents()
        {
            // Loads the application events registered under the product name. A failed build is
            // logged and start-up goes on.
            var resultMsg =
                ApplicationEvents.Init(ApplicationEvents.Get(System.Windows.Forms.Application.ProductName)); // aplication events by name
            if (resultMsg.Fail)
            {
                Log.Add(new Result().AddError("Bład kompilacji zdarzeń aplikacji").Append(resultMsg), true, true, true);
            }

            // A failed build of the object events is also logged and start-up goes on.
            resultMsg = ObjectEvents.InitObjectEvents(); // object events
            if (resultMsg.Fail)
            {
                Log.Add(new Result().AddError("Bład kompilacji zdarzeń obiektów biznesowych").Append(resultMsg), true, true, true);
            }

            // Event for keeping state of Windows in DB
            UiState.Storing += UiWindowStateStoring;
            // Hooked once, since InitEvents runs only on the first Init, so switching user does
            // not add the handlers twice.
            UiState.Restoring += UiWindowStateRestoring;
        }


        /// <summary>
        /// Event that allows saving the state of a window as an object to the database.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="state"></param>
        private static void UiWindowStateStoring(object sender, UiState state)
        {
            // Saving window state is skipped silently without a provider, without a connection or
            // without a logged user.
            if (Factory.Provider == null)
            {
                return;
            }

            var result = Factory.Provider.CheckConnection();
            if (result.Fail)
            {
                return;
            }

            if (!Session.IsUserLogged)
            {
                return;
            }

            // Saves only window states, or states whose object has a parent.
            if (state is UiWindowState || state.StatedObject.Parent != null)
            {
                // The serialized state is stored per user id under the state's key, so each user
                // keeps their own layout.
                Setting.SetValue(((IDbObject)Session.LoggedUser).Id, state.Key, state.Serialized);
            }
        }

        /// <summary>
        /// Event, który pozwala obiektowi przywrócić dane informacje o obiekcie ze stanu zapisanego w db.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="state"></param>
        private static void UiWindowStateRestoring(object sender, UiState state)
        {
            // Restoring is skipped the same way as storing when there is no provider or no
            // connection.
            if (Factory.Provider == null)
            {
                return;
            }

            var result = Factory.Provider.CheckConnection();
            if (result.Fail)
            {
                return;
            }

            if (Session.IsUserLogged)
            {
                // Without a stored value, Serialized becomes null.
                state.Serialized = Setting.GetValue<string>(((IDbObject)Session.LoggedUser).Id, state.Key, null);
            }
        }

        #region Actions Admin

        private static void OpenDesignerUit()
        {
            // Shown without blocking, unlike the other admin windows, which are opened with
            // ShowDialog.
            new UiBaseWindow
            {
                Owner = WindowHost.Instance,
                Content = new UitContainerEditor(),
                Title = "Projektant kontrolek Uit"
            }.Show();
        }

        private static void ResetWindowsState()
        {
            if (!Session.IsUserLogged)
            {
                return;
            }

            // Deletes the stored window states for the logged user, so the defaults apply the next
            // time the windows restore their state.
            Utils.DeleteWindowsStateFromDb(((IDbObject)Session.LoggedUser).Id);
        }

        #endregion

        #region Command Line

        /// <summary>
        ///     Process the arguments passed to the program.
        ///     Obsługuje parametry wywołania programu.
        ///     Użycie: /u=user /p=pass /d=datasoruce /r=report /o=output -a=param1=value -a=paramN=valueN
        /// </summary>
        /// <param name="args"> Main arguments  </param>
        protected static void ProcessArgs(string[] args)
        {
            // -1 attaches to the parent process's console, so output reaches the terminal the
            // program was started from. The result is ignored.
            AttachConsole(-1);
            // Adds " CommandLine" to Factory.AppId for this run.
            Factory.AppId += " CommandLine";
            // In Mono.Options a trailing "=" means the option needs a value. "a" may be repeated,
            // and each value is collected into CommandlineArgs.Arguments.
            var activeWindowsOption = new OptionSet()
                .Add("f=|firm=", "Firmname - Nazwa firmy. Jeżeli istnieje tylko 1 to nie trzeba podawać tego parametru.",
                    option => CommandlineArgs.FirmName = option)
                .Add("d=|datasource=", "WYMAGANE: DataSource - Nazwa źródła danych.",
                    option => CommandlineArgs.DatasourceName = option)
                .Add("u=|user=", "Nazwa użytkownika, jeżeli nie podana to program próbuje logować się na użytkownika zintegrowanego.",
                    option => CommandlineArgs.UserName = option)
                .Add("p=|password=", "Hasło użytkownika.",
                    option => CommandlineArgs.Password = option)
                .Add("r=|report=", "WYMAGANE DO EKSPORTU RAPORTU: Nazwa raportu do wygenerowania.",
                    option => CommandlineArgs.ReportName = option)
                .Add("o=|output=", "Nazwa pliku  wyjściowego ze ścieżką.",
                    option => CommandlineArgs.Output = option)
                .Add("a=|arg=", "Parametry i filtry dla raportu,\n" +
                                "np: -a nazwaParametru=\"wartoscParametru\"\n" +
                                "Na podstawie rozszerzenia pliku wynikowego program rozpoznaje jaki rodzaj pliku ma powstać\n" +
                                "Obsługiwane rozszerzenia: PDF, HTML, MHT, RTF, XLS, XLSX, CSV, TXT, JPEG",
                    option => CommandlineArgs.Arguments.Add(option))
                .Add("?|help|h", "Wypisuje dostępne opcje.",
                    option => CommandlineArgs.ShowHelp = option != null);
            // The help flag is read through the callback when parsing ends.
            LineArgsHelper.TryParse(activeWindowsOption, args, () => CommandlineArgs.ShowHelp);
            // A missing data source is reported together with the option list.
            if (string.IsNullOrEmpty(CommandlineArgs.DatasourceName))
            {
                LineArgsHelper.ShowArgsHelp("Błąd: Musisz podać źródło danych (/d):", activeWindowsOption);
            }

            // FirmName may be null when /f was not given.
            var result = LineArgsHelper.SetDbProvider(CommandlineArgs.FirmName);
            if (result.Fail)
            {
                LineArgsHelper.ShowArgsHelp(result + "", activeWindowsOption);
            }

            // Logs on as the login window does (the integrated user when /u is not given); the
            // session ends with the process, whichever way it exits.
            AppHelper.SetCustomSchemas();
            // Logs on like the login window does. A missing /u or /p reaches LogOn as an empty
            // string.
            UserLogOn(result, new LoginEventArgs(CommandlineArgs.UserName, CommandlineArgs.Password));
            if (result.Fail)
            {
                LineArgsHelper.ShowArgsHelp(result + "", activeWindowsOption);
            }

            // The logout is hooked on ProcessExit, so it runs when Environment.Exit ends the
            // process.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => UserLogOut();

            var dataSource = DataSource.Get(CommandlineArgs.DatasourceName);
            if (dataSource == null)
            {
                LineArgsHelper.ShowArgsHelp(
                    "Błąd: brak źródła danych '" + CommandlineArgs.DatasourceName + "' w firmie '" +
                    CommandlineArgs.FirmName + "'");
            }

            // Without a report name, the data source's analytic source is synced. With one,
            // GenerateReport runs instead.
            if (string.IsNullOrEmpty(CommandlineArgs.ReportName))
            {
                if (!dataSource.HasAnalyticSource)
                {
                    LineArgsHelper.ShowArgsHelp("Błąd: źródło danych '" + CommandlineArgs.DatasourceName + "' nie ma wybranego źródła analitycznego");
                }

                var synced = dataSource.SyncAnalyticDataSource();
                if (synced.Fail)
                {
                    LineArgsHelper.ShowArgsHelp(synced + "");
                }
            }
            else
            {
                GenerateReport();
            }


            // Ends the process with code -1 on every path that reaches here, success included.
            Environment.Exit(-1);
        }

        /// <summary>
        /// Splits each argument at its first "=": "name=a=b" gives name "name" and value "a=b". An
        /// argument without "=" makes Substring throw, and a repeated name makes Dictionary.Add
        /// throw.
        /// </summary>
        private static IDictionary<string, string> ParseReportParameters(IEnumerable<string> arguments)
        {
            var dictonary = new Dictionary<string, string>();
            foreach (var arg in arguments)
            {
                var indexOf = arg.IndexOf('=');
                var name = arg.Substring(0, indexOf);
                var value = arg.Substring(++indexOf);
                dictonary.Add(name, value);
            }

            return dictonary;
        }

        /// <summary>
        /// Writes the report to CommandlineArgs.Output in the chosen format. JPEG goes through
        /// ExportToImage, and any value outside the nine cases throws.
        /// </summary>
        private static void ExportReport(LinkBase linkBase, ExportType type)
        {
            switch (type)
            {
                case ExportType.PDF:
                    linkBase.ExportToPdf(CommandlineArgs.Output);
                    break;
                case ExportType.HTML:
                    linkBase.ExportToHtml(CommandlineArgs.Output);
                    break;
                case ExportType.MHT:
                    linkBase.ExportToMht(CommandlineArgs.Output);
                    break;
                case ExportType.RTF:
                    linkBase.ExportToRtf(CommandlineArgs.Output);
                    break;
                case ExportType.XLS:
                    linkBase.ExportToXls(CommandlineArgs.Output);
                    break;
                case ExportType.XLSX:
                    linkBase.ExportToXlsx(CommandlineArgs.Output);
                    break;
                case ExportType.CSV:
                    linkBase.ExportToCsv(CommandlineArgs.Output);
                    break;
                case ExportType.TXT:
                    linkBase.ExportToText(CommandlineArgs.Output);
                    break;
                case ExportType.JPEG:
                    linkBase.ExportToImage(CommandlineArgs.Output, System.Drawing.Imaging.ImageFormat.Jpeg);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Same mapping as the LinkBase overload, here for an XtraReport.
        /// </summary>
        private static void ExportReport(XtraReport xtraReport, ExportType type)
        {
            switch (type)
            {
                case ExportType.PDF:
                    xtraReport.ExportToPdf(CommandlineArgs.Output);
                    break;
                case ExportType.HTML:
                    xtraReport.ExportToHtml(CommandlineArgs.Output);
                    break;
                case ExportType.MHT:
                    xtraReport.ExportToMht(CommandlineArgs.Output);
                    break;
                case ExportType.RTF:
                    xtraReport.ExportToRtf(CommandlineArgs.Output);
                    break;
                case ExportType.XLS:
                    xtraReport.ExportToXls(CommandlineArgs.Output);
                    break;
                case ExportType.XLSX:
                    xtraReport.ExportToXlsx(CommandlineArgs.Output);
                    break;
                case ExportType.CSV:
                    xtraReport.ExportToCsv(CommandlineArgs.Output);
                    break;
                case ExportType.TXT:
                    xtraReport.ExportToText(CommandlineArgs.Output);
                    break;
                case ExportType.JPEG:
                    xtraReport.ExportToImage(CommandlineArgs.Output, System.Drawing.Imaging.ImageFormat.Jpeg);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Reads the text after the last dot in lower case, so "out.PDF" gives PDF. A path without
        /// a dot is taken whole as the extension and fails. Only "jpeg" is accepted, not "jpg".
        /// </summary>
        private static ExportType GetExportType(string path)
        {
            var ext = path.Substring(path.LastIndexOf('.') + 1).ToLower();
            switch (ext)
            {
                case "pdf":
                    return ExportType.PDF;
                case "html":
                    return ExportType.HTML;
                case "mht":
                    return ExportType.MHT;
                case "rtf":
                    return ExportType.RTF;
                case "xls":
                    return ExportType.XLS;
                case "xlsx":
                    return ExportType.XLSX;
                case "csv":
                    return ExportType.CSV;
                case "txt":
                    return ExportType.TXT;
                case "jpeg":
                    return ExportType.JPEG;
            }

            // Any extension outside the nine listed ones throws WormException.
            throw new WormException("Nieznany typ pliku.");
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            // No handler runs when nothing has subscribed. MainWindowOnViewChanged raises this for
            // IsListOpened.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        ///     True, jeżeli tabela istnieje i jest aktualna. / True if the table exists and is up to date.
        /// </summary>
        internal static bool IsTableReady(TableAdapter table)
        {
            // A table that exists but is not up to date counts as not ready, so InitDatabase calls
            // CreateTable on it as well.
            return table.TableExists() && table.IsTableUpToDate();
        }
    }
}
