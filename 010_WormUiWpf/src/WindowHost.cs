/*
 * Builds and runs the application's main docking window. The constructor configures global UI
 * settings, the messenger panel and the saved dock layout, and the Loaded and Closed handlers open
 * and save pinned tabs and the start page. Views are loaded through LoadView, always on the UI
 * thread: it picks or creates a ViewHolder inside a NotMergableDocumentPanel, and GetUiView builds
 * the matching list, pivot, report or custom view. Layout-manager event handlers keep toolbar
 * check buttons in step with the panels and reload or clean up views when tabs are switched or
 * closed. They also limit where document tabs may be docked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Layout.Core;
using DevExpress.Xpf.NavBar;
using DevExpress.Xpf.PivotGrid;
using DevExpress.Xpf.Printing;
using Worm.Attachments;
using Worm.Authentication;
using Worm.Features;
using Worm.Settings;
using Worm.Ui.Core;
using DockType = DevExpress.Xpf.Layout.Core.DockType;
using Worm.Ui.Core.Templates;
using Worm.Ui.Wpf.Controls;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.UiControls;
using Worm.Ui.Wpf.Views;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using DataTemplate = System.Windows.DataTemplate;
using FrameworkElementFactory = System.Windows.FrameworkElementFactory;
using WindowState = System.Windows.WindowState;

namespace Worm.Ui.Wpf
{
    public partial class WindowHost
    {
        #region Fields & Properties

        /// <summary>
        /// Set by the constructor to the newest window. DispatcherInvoke and SetStatus go through
        /// it, so they reach the UI thread only after a window has been built.
        /// </summary>
        public static WindowHost Instance;

        /// <summary>
        /// Extra width in pixels added to each tab caption's desired width when
        /// LayoutManagerDockItemEndDocking totals the tab strip.
        /// </summary>
        private const int PanelCatpionBorder = 14;
        /// <summary>
        /// Name of the document panel that is left out of OpenedDocumentPanels, is never enabled or
        /// disabled by SetDocumentPanelsEnabled, and can never be activated
        /// (LayoutManagerOnDockItemActivating cancels it).
        /// </summary>
        private const string NewTabName = "newTab";

        /// <summary>
        /// Combines a database-backed template provider with one reading embedded assembly
        /// resources. LoadViewInternal uses it to restore internal containers, and the reload
        /// methods use it to clear its caches.
        /// </summary>
        public readonly TemplateProvider TemplProvider = new JoinedTemplateProvider(
            new DatabaseTemplateProvider(), new ResourceTemplateProvider(TemplateModule.AssemblyResources));
        public readonly WpfProvider WpfProvider = new WpfProvider();
        /// <summary>
        /// Name of the last plain document tab that lost focus to a non-document item.
        /// LayoutManagerDockItemActivated uses it to find the tab to compare with when focus comes
        /// back.
        /// </summary>
        private string _previousTabName;
        private readonly DockController _dockController;
        /// <summary>
        /// Read by CloseDocumentPanels before each panel is closed. LayoutManagerOnDockItemClosing
        /// sets it to false when a floating window refuses to close, so if that happens during the
        /// loop, the remaining panels are skipped.
        /// </summary>
        public bool AllowCloseDocumentPanels;
        /// <summary>
        /// Created on first access through ToolButtons and AdminToolButtons, and shared by all
        /// windows because the fields are static.
        /// </summary>
        private static List<BarButtonItem> _toolButtons;
        private static List<BarButtonItem> _adminToolButtons;
        
        public static bool UseBusinessObjects = true;
        /// <summary>
        /// Flag set of host panels that may stay open. CloseDisallowedPanels and the Allow*
        /// properties test it bit by bit.
        /// </summary>
        public static HostPanels AllowedPanels = HostPanels.All;
        /// <summary> Ustawienie formatu dłguiego daty na program. </summary>
        public static bool SetLongDatePattern = true;
        #endregion

        /// <summary>
        /// Order matters here: layoutManager must exist (InitializeComponent) before the
        /// DockController is built. The messenger panel must be added before RestoreDockLayout and
        /// SetViewButtonsState, so that it is included when states are restored and buttons are
        /// synced.
        /// </summary>
        public WindowHost(string windowTitle)
        {
            InitializeComponent();
            Instance = this;
            Title = windowTitle;
            AppTheme.Current = AppTheme.GetUiTheme(AppTheme.UserTheme);
            DevExpress.Xpf.Bars.BarManager.CheckBarItemNames = false;
            UiControls.Localizer.AssignLocalizers();
            // Registers custom functions with the expression evaluator once, before any view that
            // might use them in filters or formulas is created.
            UiExpressionEvaluator.RegisterCustomOperator(new UniCustomOperatorGetValue(), new UniCustomOperatorFormat(), new UniCustomOperatorGlobalFeature(),
                new UniCustomOperatorScriptFeature(),
                new UniCustomOperatorGetWeekOfYear(), new UniCustomOperatorGetWeekOfYearIso(), new UniCustomOperatorTimeSpanSum(), new UiCustomGetCurrentColumn());
            PivotGridControl.AllowInfiniteGridSize = true;
            DataControlBase.AllowInfiniteGridSize = true;
            _dockController = new DockController(layoutManager);
            RestoreLayoutOptions.SetRemoveOldPanels(layoutManager, false);
            AddMessenger();
            RestoreDockLayout();
            SetViewButtonsState();
            // Names the UI thread "UP" only if it has no name yet, because a thread's name can be
            // set only once.
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = "UP";
            if (SetLongDatePattern)
                Thread.CurrentThread.CurrentCulture.DateTimeFormat.LongDatePattern = "dddd d MMMM yyyy";
            AllowDesktopFloatingMode = true;

            // Runs when the window is first shown. Navigation items are loaded before panels are
            // closed. Plugin load results are appended to the log, and the log panel is docked if
            // there are any. The start view opens only when no pinned tabs were restored.
            Loaded += (sender, e) =>
            {
                BeginInit();
                UiApplicationEvent.OnApplicationStarted(new UiApplicationEventArgs(this));
                navigationControl.LoadNavBarItems();
                CloseDisallowedPanels();
                if (PluginModule.LoadResults.Any())
                {
                    Log.Instance.Result.Append(PluginModule.LoadResults);
                    layoutManager.DockController.Dock(logPanel);
                }
                if (!RestorePinnedTabs())
                    CreateStartView();
                EndInit();
            };
            // Main forms that are not editable have their pending changes cancelled through queued
            // dispatcher calls. Then the pinned tabs are saved for the logged user, Factory is
            // terminated and the process ends with exit code 0.
            Closed += (sender, e) =>
            {
                foreach (var mainForm in UiView.MainForms)
                    mainForm.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        if (!mainForm.AllowEdit)
                            mainForm.ufContent.CancelChanges();
                    }));
                StorePinnedTabs();
                Factory.Terminate();
                Environment.Exit(0);
            };
        }

        #region start view

        /// <summary> Wyświetla StartowąView w następstwie zalogowania uzytkownika. </summary>
        internal void CreateStartView()
        {
            // Takes the first user view named "StartPage". If there is none, no start tab is
            // created. An error while building the layout view is logged instead of thrown.
            UserView userView = UserView.LoadUserViews("StartPage").FirstOrDefault();
            if (userView == null) return;
            try
            {
                UiLayout layout = userView.Container as UiLayout;
                _startPage = new UiLayoutView(layout);
                AddNewDocumentPanel("Start", _startPage);
            }
            catch (Exception ex)
            {
                Log.Add(new Result().AddError(ex), false, true, false);
            }
        }

        /// <summary>
        /// Returns true as soon as the per-user setting lists at least one view, even if LoadView
        /// returns null for it. In that case the start view is not created. Each view is opened in
        /// a new tab and pinned when it loads.
        /// </summary>
        private bool RestorePinnedTabs()
        {
            bool restored = false;
            foreach (ViewInfo viewInfo in ViewInfo.FromString(Setting.GetValue<string>(Session.LoggedUser, "WindowHost.PinnedTabs", null)))
            {
                var pinnedPanel = LoadView(viewInfo.TypeName, viewInfo.ViewName, true);
                if (pinnedPanel != null)
                    pinnedPanel.IsPinned = true;
                restored = true;
            }
            return restored;
        }

        private void StorePinnedTabs()
        {
            // Serializes only the pinned open document panels, so unpinned tabs are not reopened
            // at the next start.
            string pinnedTabs = ViewInfo.ToString(OpenedDocumentPanels.Where(panel => panel.IsPinned).Select(pinned => new ViewInfo(pinned)));
            Setting.SetValue<string>(Session.LoggedUser, "WindowHost.PinnedTabs", pinnedTabs, null);
        }

        public void ResetLayout()
        {
            // Closes every layout panel, then docks the navigation pane on the left, the log at
            // the bottom and the messenger on the right of mainGroup. The log and messenger are
            // hidden before the messenger is docked.
            LayoutPanels.ForEach(pl => ClosePanel(GetLayoutPanel(pl)));
            layoutManager.DockController.Dock(navBarPane, mainGroup, DockType.Left);
            layoutManager.DockController.Dock(logPanel, mainGroup, DockType.Bottom);
            layoutManager.DockController.Hide(logPanel, System.Windows.Controls.Dock.Bottom);
            layoutManager.DockController.Hide(_messengerPanel, System.Windows.Controls.Dock.Right);
            layoutManager.DockController.Dock(_messengerPanel, mainGroup, DockType.Right);
        }
        #endregion

        #region panels

        public event UiControlEventHandler ViewChanged;
        private IEnumerable<DocumentGroup> DocumentGroups => layoutManager.GetItems().OfType<DocumentGroup>();

        /// <summary>
        /// Getter is false when there is no start page. While customization is on, a navigation
        /// item stays enabled only if its container is a report holding a grid, pivot or gauge
        /// report. All items are enabled again when it is switched off.
        /// </summary>
        public bool IsStartDesign
        {
            get => _startPage != null && _startPage.IsCustomization;
            set
            {
                _startPage.IsCustomization = value;
                foreach (NavBarItemEx navItem in NavBar.Groups.SelectMany(navGroup => navGroup.Items.Cast<NavBarItemEx>()))
                    navItem.IsEnabled = !_startPage.IsCustomization || (navItem.Container.IsReport && navItem.Container.Items.Any(it => it is UiGridReport || it is UiPivotReport || it is UiGaugeReport));
            }
        }

        /// <summary>
        /// True only while the start page view is attached to a parent, meaning its tab is open.
        /// </summary>
        public bool StartPageVisible => _startPage?.Parent != null;

        public static string ProductName => Assembly.GetEntryAssembly()?.GetName().Name ?? "";

        /// <summary>
        /// Each flag check needs the whole bit to be set. For example, AllowedPanels = Navigation |
        /// Log makes AllowSettingPanel false.
        /// </summary>
        public bool AllowNavigationPanel => (AllowedPanels & HostPanels.Navigation) == HostPanels.Navigation;
        public bool AllowSettingPanel => (AllowedPanels & HostPanels.Setting) == HostPanels.Setting;
        public bool AllowLogPanel => (AllowedPanels & HostPanels.Log) == HostPanels.Log;

        /// <summary>
        /// The messenger needs both the panel flag and full-and-own access to the messenger
        /// permission for the logged user.
        /// </summary>
        public bool AllowMessengerPanel => (AllowedPanels & HostPanels.Messenger) == HostPanels.Messenger && Session.LoggedUser.HasAccess(SystemPermission.Messenger, AccessRights.FullAccessAndOwn);

        /// <summary>
        /// The messenger panel is yielded only if it is allowed and was created by AddMessenger.
        /// The log and navigation panels are always yielded.
        /// </summary>
        public IEnumerable<UiLayoutPanel> LayoutPanels
        {
            get
            {
                if (AllowMessengerPanel && _messengerPanel != null)
                    yield return _messengerPanel;
                yield return logPanel;
                yield return navBarPane;
            }
        }

        public static List<BarButtonItem> ToolButtons => _toolButtons ?? (_toolButtons = new List<BarButtonItem>());
        public static List<BarButtonItem> AdminToolButtons => _adminToolButtons ?? (_adminToolButtons = new List<BarButtonItem>());

        public static bool IsAdminLogged => Session.LoggedUser != null && Session.LoggedUser.IsInSystemRole;

        public static bool CanEditTemplate => Session.LoggedUser != null && Session.LoggedUser.HasAccess(SystemPermission.Templates, AccessRights.Edit);

        private void CloseDisallowedPanels()
        {
            LayoutPanels.ForEach(pl =>
            {
                // A panel stays open when its PanelName bit is in AllowedPanels. Otherwise the
                // layout-manager panel with the same name is closed.
                if ((AllowedPanels & pl.PanelName) == pl.PanelName)
                    return;
                ClosePanel(GetLayoutPanel(pl));
            });
        }

        public UiBarManager BarManager
        {
            get => barManager;
            set => barManager = value;
        }

        public UiView CurrentView
        {
            // The current view is the first UiView inside the current holder's content grid. The
            // setter replaces that grid's children with the new view.
            get => CurrentViewHolder?.grdContent.Children.OfType<UiView>().FirstOrDefault();
            set
            {
                var holder = CurrentViewHolder;
                holder.grdContent.Children.Clear();
                holder.grdContent.Children.Add(value);
            }
        }

        public bool AllowDesktopFloatingMode
        {
            get => layoutManager.FloatingMode == FloatingMode.Desktop;
            set => layoutManager.FloatingMode = value ? FloatingMode.Desktop : FloatingMode.Window;
        }

        /// <summary>
        /// Looks for the first ViewHolder among the visual children of the layout manager, and
        /// falls back to its logical children if no visual one is found.
        /// </summary>
        public ViewHolder CurrentViewHolder => WpfProvider.FindVisualChildren<ViewHolder>(layoutManager).FirstOrDefault() ??
                                               WpfProvider.GetLogicalChildren(layoutManager).OfType<ViewHolder>().FirstOrDefault();

        public NavBarControl NavBar => navigationControl.navBarControl;

        private void RestoreDockLayout()
        {
            //close all layouts
            defaultPanelsGroup.Items.Where(it => it.Name != "settingsPanel").ToArray().ForEach(ClosePanel);
            LayoutPanels.Where(lp => !lp.IsClosed).ForEach(lp => lp.RestoreState(false));
        }

        private void AddMessenger()
        {
            if (!AllowMessengerPanel) return;
            // The messenger panel is created closed and 400 pixels wide. Its PanelName ties it to
            // the Messenger flag in CloseDisallowedPanels.
            _messengerPanel = new UiLayoutPanel
            {
                ItemWidth = new GridLength(400),
                Name = "messPanel",
                Closed = true,
                PanelName = HostPanels.Messenger,
                Caption = "Komunikator",
                Content = Messenger.MessengerControl.Instance
            };
            // Button name is "b" plus the panel name ("bmessPanel"), which is how SetButtonState
            // finds it.
            AnimatedCheckItem bMessPanel = new AnimatedCheckItem
            {
                Name = "bmessPanel",
                Content = "Komunikator",
                Alignment = BarItemAlignment.Far,
                Hint = "Komunikator",
                CategoryName = "const",
                Glyph1 = WpfProvider.GetResImage("user"),
                Glyph2 = WpfProvider.GetResImage("warn")
            };
            // Toggling the panel also clears HasNewMessage, which ends the button animation bound
            // below.
            bMessPanel.ItemClick += (sender, e) =>
            {
                TogglePanel(_messengerPanel);
                Messenger.MessengerControl.Instance.HasNewMessage = false;
            };
            // Binding keeps the button animating while the messenger reports an unread message.
            bMessPanel.SetBinding(AnimatedCheckItem.DoAnimationProperty, new Binding("HasNewMessage") { Source = Messenger.MessengerControl.Instance });
            defaultPanelsGroup.Items.Add(_messengerPanel);
            BarManager.Items.Add(bMessPanel);
        }
        #endregion

        #region document panels

        public void BtnNewTabPanelOnClick(object sender, RoutedEventArgs e)
        {
            AddNewDocumentPanel();
        }

        public bool HasOpenedDocumentPanels => OpenedDocumentPanels.Any();

        /// <summary>
        /// Every NotMergableDocumentPanel in the layout except the one named NewTabName. The query
        /// is evaluated again on each enumeration.
        /// </summary>
        public IEnumerable<NotMergableDocumentPanel> OpenedDocumentPanels => layoutManager.GetItems().OfType<NotMergableDocumentPanel>().Where(dc => dc.Name != NewTabName);

        public void CloseDocumentPanels()
        {
            // Sets the flag before the loop, so a closing handler that sets it to false stops the
            // loop from closing further panels.
            AllowCloseDocumentPanels = true;
            foreach (var docPanel in OpenedDocumentPanels)
                if (AllowCloseDocumentPanels) CloseDocumentPanel(docPanel);
        }
        #endregion

        #region load view

        public void OpenListView(string objectName, string viewName)
        {
            LoadView(objectName, viewName);
        }

        /// <summary>
        /// Derives the element type from the collection, looks up the container for that type name
        /// and view name, and replaces the current holder's view instead of opening a new tab.
        /// </summary>
        public void OpenListView(IEnumerable collection, string viewName)
        {
            var type = collection.GetGenericObjectType();
            var container = Core.UserView.GetContainter(type.Name, viewName);
            CurrentView = WpfProvider.CreateListView(collection, viewName, type, container);
        }

        /// <summary> Metoda do utworzenia nowego widoku ListView lub ChartView i dodanie do obecnej karty.</summary>
        internal void AddNewView<T>(UiContainerType viewType) where T : UiElement, new()
        {
            // The dialog starts on the current holder's category if it shows one. Only an explicit
            // false result from ShowDialog cancels; a null result goes on.
            Forms.NewViewWindow frmNew = new Forms.NewViewWindow(viewType) { CurrentCategory = CurrentViewHolder.bsCategories?.Content.ToString() };
            if (frmNew.ShowDialog() == false)
                return;
            string viewName = frmNew.ViewName;
            string category = frmNew.Category;
            var container = AddNewView<T>(viewType, category, viewName, frmNew.DataSetName);
            if (container == null)
                return;

            // A report-analysis view gets a new report template named after the view. Every other
            // type takes its object name from the current view, so a current view must exist.
            string objName = (viewType == UiContainerType.ReportAnalysis ? UiTemplate.CreateNewReportViewTemplate(viewName, category).Name : CurrentView.Container.ObjectName);
            container.ObjectName = objName;
            NavigationControl.CreateNavBarItem(container, category);
            LoadView(objName, container.Name);
        }

        /// <summary>
        /// Container name comes from the element type's name and the element name from the window's
        /// Name, both made unique. The data set name is added only for elements that implement
        /// IQuerableReport.
        /// </summary>
        private Core.UiContainer AddNewView<T>(UiContainerType viewType, string category, string newViewName, string dataSetName) where T : UiElement, new()
        {
            var newObjName = typeof (T).Name;
            var container = new Core.UiContainer
            {
                Name = newObjName.GetUniqueName(),
                Text = newViewName,
                ContainerType = viewType,
                Category = category
            };
            var newView = new T { Name = this.Name.GetUniqueName() };
            SetNewViewDefaultSettings(newView);
            container.Items.Add(newView);

            if (newView is IQuerableReport report)
                report.DataSetsNames.Add(dataSetName);

            return container;
        }

        private static void SetNewViewDefaultSettings(UiElement element)
        {
            element.SetDefaultValues();
        }

        /// <summary> Dodaje nową kartę CustomView do WindowHost. </summary>
        public void AddCustomView(UiCustomView uiCustomView)
        {
            // The custom view is shown in a new holder with the navigation bar hidden, and its
            // panel is inserted into the document group and activated.
            ViewHolder holder = new ViewHolder();
            var docPanel = new NotMergableDocumentPanel(holder, uiCustomView.Name, uiCustomView.Caption);
            holder.SetView(uiCustomView, null);
            holder.HideNavigationBar();

            AddDocumentPanel(docPanel);
        }

        public void Reinit()
        {
            CloseDocumentPanels();
            ReloadWindowHost();
        }

        /// <summary>
        /// With no window built yet, the function runs on the calling thread. Otherwise it runs
        /// synchronously on the window's dispatcher at Normal priority, and its boxed result is
        /// cast back to T.
        /// </summary>
        public static T DispatcherInvoke<T>(Func<T> func)
        {
            if (Instance != null)
                return (T)Instance.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, func);
            return func();
        }

        public static void DispatcherInvoke(Action action)
        {
            if (Instance == null)
            {
                action();
                return;
            }
            Instance.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, action);
        }

        /// <summary> Przywraca pojedyncze okno do stanu w Repozytorium. </summary>
        public NotMergableDocumentPanel LoadView(string typeName, string viewName, bool newTab = false, UiDbObjectReport dbObjectReport = null, object dataSource = null)
        {
            // Loads the view on the UI thread, so it can be called from background threads. It
            // returns null when loading is cancelled or fails.
            return DispatcherInvoke(() => LoadViewInternal(typeName, viewName, newTab, dbObjectReport, dataSource));
        }

        private NotMergableDocumentPanel LoadViewInternal(string typeName, string viewName, bool newTab = false, UiDbObjectReport dbObjectReport = null, object dataSource = null)
        {
            // ViewLoading subscribers can cancel any view load before the container is looked up.
            if (Cancelled())
                return null;

            var container = dbObjectReport != null ? dbObjectReport.Container : Core.UserView.GetContainter(typeName, viewName);
            // An internal, non-system container is first restored from its template provider and
            // then looked up again. If the restore fails, the error is logged and null is
            // returned.
            if (!container.IsSystem && container.IsInternal)
            {
                Result restoreResult = TemplProvider.RestoreToFactory(container);
                if (restoreResult.Fail)
                {
                    Log.Add(restoreResult, true, true, false);
                    return null;
                }
                container = Core.UserView.GetContainter(typeName, viewName);
            }

            using (new WaitWindow.LongOperation("Ładowanie widoku", true))
            {
                bool isReport = container.IsReport;
                // Reuses the current holder only when a new tab is not requested and the holder's
                // panel exists and is not pinned. The null-aware test sends a missing holder, a
                // missing panel and a pinned panel (IsPinned true) all to a new holder.
                var holder = newTab ? null : CurrentViewHolder;
                if (holder?.DocumentPanel?.IsPinned != false)
                    holder = null;

                // Takes the current view's grid before the holder is cleared, so an object report
                // can be filled from the grid it was opened from.
                var sourceGrid = Views.UiView.CurrentView?.DataGridControl;
                bool createNew = holder == null;
                // Reports always get a fresh holder and panel, so they open in their own tab even
                // when a reusable tab exists.
                if (createNew || isReport)
                    holder = new ViewHolder();
                holder.ClearCurrentView();

                if (dbObjectReport == null)
                    holder.FillNavigationBar(container, !createNew);
                else
                    holder.HideNavigationBar();

                // Keeps the holder's existing panel if it has one. Otherwise it creates a panel
                // named after the view, with the container's caption and image.
                var docPanel = holder.DocumentPanel ?? new NotMergableDocumentPanel(holder, viewName, container.Text, WpfProvider.GetImage(container, typeName));

                // A new, unparented panel or any report panel is docked into the document group.
                // An object report with ShowInWindow set is instead only made floatable and is not
                // docked.
                if (docPanel.Parent == null || isReport)
                {
                    if (dbObjectReport != null && dbObjectReport.ShowInWindow)
                    {
                        docPanel.AllowDock = false;
                        docPanel.AllowFloat = true;
                    }
                    else
                        AddDocumentPanel(docPanel);
                }
                // GetUiView may set the panel's CaptionTemplate for object reports, so the
                // template check below must come after this call.
                var uiView = GetUiView(container, docPanel, dbObjectReport, dataSource, sourceGrid);
                if (uiView == null)
                    return null;
                // Panels with a custom caption template get no caption text or image, so the
                // template alone decides the header.
                if (docPanel.CaptionTemplate == null)
                    holder.SetView(uiView, container.Text, WpfProvider.GetImage(container, typeName));
                else
                    holder.SetView(uiView, null, null);
                OnViewChanged(uiView);
                UiApplicationEvent.OnViewLoaded(new UiApplicationEventArgs(uiView));

                return docPanel;
            }
        }

        public void OnViewChanged(object sender)
        {
            ViewChanged?.Invoke(sender);
        }

        /// <summary>
        /// Reports and domain-logic containers become report or custom views. Any other container
        /// loads a collection: from the property named in ItemsSource if set, otherwise from the
        /// database. The result becomes a pivot view or a list view.
        /// </summary>
        internal UiView GetUiView(UiContainer container, NotMergableDocumentPanel documentPanel, UiDbObjectReport dbObjectReport = null, object dataSource = null, UiDataGridControlBase sourceGrid = null)
        {
            string typeName = container.ObjectName;
            var containerType = container.ContainerType;
            if (container.IsReport || containerType == UiContainerType.DomainLogic)
            {
                if (container.HasObjectReports && dbObjectReport != null)
                {
                    documentPanel.Name = "cont".GetUniqueName();
                    documentPanel.CaptionTemplate = CreateHeaderTemplate(dbObjectReport);

                    var reportView = new UiReportView { TemplateName = typeName, Container = container, Object = dataSource };
                    reportView.FillDbObjectReport(dbObjectReport, sourceGrid);
                    return reportView;
                }
                return GetView(containerType, typeName, container);
            }

            IEnumerable collection = null;
            Result res = new Result();
            Type type = null;
            
            #region load collection
            
            var props = container.ItemsSource;
            if (!String.IsNullOrEmpty(props))
            {
                type = Core.UiHelper.ResolveType(typeName, container.Assembly);
                if (type == null)
                {
                    LogError($"Nie rozpoznano typu {container.Assembly + "." + typeName}");
                    return null;
                }

                // The property is looked up on the resolved type, and its value is read with a
                // null target.
                var propInfo = type.GetProperty(props, BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance);
                if (propInfo == null)
                {
                    LogError($"Nie można pobrać kolekcji obiektów. Nie odnaleziono właściwości '{props}' w obiekcie '{type.Name}'.");
                    return null;
                }
                var collectionValue = propInfo.GetValue(null, null);
                // A string is IEnumerable but is rejected, so only real collections are accepted.
                if (!(collectionValue is IEnumerable) || collectionValue is string)
                {
                    LogError($"Nie można pobrać kolekcji obiektów. Właściwość '{props}' nie jest kolekcją.");
                    return null;
                }
                collection = (IEnumerable) collectionValue;
            }
            else
            {
                #region standard object
                List<UiFilter> criteria = null;
                //jeżeli istnieje PreFiltr zostanie podany na początek
                if (container.AllowPreFilter)
                    criteria = container.Filters;
                try
                {
                    // When prefiltering is on, the container's filters restrict the database query
                    // before the data is loaded.
                    collection = Core.UiHelper.SelectDbObjects(typeName, criteria, container.Assembly).Load();
                }
                catch (Exception ex)
                {
                    // On a load error, the wait window is reset and the error is kept. If the type
                    // still resolves, the collection falls back to the set created by its table
                    // adapter, so the view can still open.
                    WaitWindow.ResetLongOperations();
                    res.AddError(ex);
                    type = Core.UiHelper.ResolveTypeOrCast(typeName, container.Assembly);
                    if (type != null)
                        collection = Factory.GetTableAdapter(type).CreateSet();
                }
                #endregion
            }
            
            #endregion

            if (collection == null)
            {
                LogError($"Nie rozpoznano typu {container.Assembly + "." + typeName}");
                return null;
            }

            // A load error is logged, but a view is still built from the fallback collection.
            if (res.Fail) Log.Add(new Result().AddError("Błąd przy ładowaniu obiektów z bazy danych.").Append(res), true, false, true);

            var viewName = container.Name;
            UiView uiView;
            if (containerType == UiContainerType.Pivot)            
                uiView = WpfProvider.CreatePivotView(collection, viewName, container);
            else
            {
                uiView = WpfProvider.CreateListView(collection, viewName, type, container);
                // Only list views get keyboard focus on their grid. Pivot views do not.
                FocusGrid();
            }

            return uiView;
        }

        /// <summary>
        /// Builds a tab header of a DockPanel with a 16-pixel report image and a borderless,
        /// transparent TextBox showing the report's name.
        /// </summary>
        private static DataTemplate CreateHeaderTemplate(UiDbObjectReport dbObjectReport)
        {
            var dockPanelFactory = new FrameworkElementFactory(typeof(DockPanel));

            FrameworkElementFactory tbFactory = new FrameworkElementFactory(typeof(Image));
            tbFactory.SetValue(HeightProperty, 16.0);
            tbFactory.SetValue(Image.SourceProperty, WpfProvider.GetResImage("printReport"));
            dockPanelFactory.AppendChild(tbFactory);

            FrameworkElementFactory textFactory = new FrameworkElementFactory(typeof(TextBox));
            textFactory.SetValue(TextBox.TextProperty, dbObjectReport.Name);
            textFactory.SetValue(BackgroundProperty, Brushes.Transparent);
            textFactory.SetValue(BorderBrushProperty, Brushes.Transparent);
            textFactory.SetValue(BorderThicknessProperty, new Thickness(0));
            dockPanelFactory.AppendChild(textFactory);

            DataTemplate dataTemplate = new DataTemplate(typeof(DockPanel))
            {
                VisualTree = dockPanelFactory,
            };
            return dataTemplate;
        }

        /// <summary>
        /// Besides logging the message, it resets the long-operation counter so a wait window
        /// opened earlier does not stay on screen after a failed load.
        /// </summary>
        private static void LogError(string errorMessage)
        {
            Log.Add(new Result().AddError(errorMessage), true, true, false);
            WaitWindow.ResetLongOperations();
        }

        /// <summary>
        /// Raises ViewLoading with a fresh args object, and returns true if any handler set Cancel.
        /// </summary>
        private bool Cancelled()
        {
            var e = new UiApplicationEventArgs(this);
            UiApplicationEvent.OnViewLoading(e);
            return e.Cancel;
        }

        /// <summary>
        /// Deferred at Input priority so it runs after the queued layout work for the new view. It
        /// does nothing if there is no current grid by then.
        /// </summary>
        private void FocusGrid()
        {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new ThreadStart(() =>
            {
                if (CurrentView?.DataGridControl == null) return;
                CurrentView.DataGridControl.GridView.Focus();
                Keyboard.Focus(CurrentView.DataGridControl.GridView);
            }));
        }

        /// <summary> Tworzy instancję UiView dla widoku niestandardowego lub raportu. </summary>
        private UiView GetView(UiContainerType containerType, string typeName, UiContainer container)
        {
            if (containerType == UiContainerType.DomainLogic)
                return WpfProvider.CreateCustomView(typeName, container);
            else
                return WpfProvider.CreateReportAnalysisView(typeName, container);
        }

        /// <summary> Sprawdza czy dany widok jest załadowany i jeżeli zawiera się w LayoutPanel aktywuje go. </summary>
        public bool ViewLoaded(string viewName)
        {
            BaseLayoutItem item = layoutManager.GetItem(viewName);
            ActivateItem(item);
            return item != null;
        }

        /// <summary>
        /// Resolves the form type by name, creates an instance and opens it as a form view, with a
        /// wait window shown during creation. Unknown type names are ignored.
        /// </summary>
        internal void LoadForm(string typeName)
        {
            Type type = Core.UiHelper.ResolveType(typeName);
            if (type == null) return;

            Forms.WaitWindow.BeginLongOperation("Ładowanie okna", false);
            object form = null;
            if (type.IsAbstract)
            {
                ConstructorInfo constructor = type.GetConstructor(Type.EmptyTypes);
                if (constructor != null)
                    form = constructor.Invoke(null);
            }
            else
                form = Activator.CreateInstance(type);

            UiView.OpenFormView(form);
            Forms.WaitWindow.EndLongOperation();
        }
        #endregion

        #region events handlers

        /// <summary>
        /// Closing is cancelled if any form is open, if the user does not answer Yes, or if an
        /// ApplicationClosing handler cancels. Only after all three checks pass is the state of
        /// open layout panels saved and the application shut down.
        /// </summary>
        private void WindowClosing(object sender, CancelEventArgs e)
        {
            if (UiView.Forms.Any())
            {
                UiMessageBox.Show("Przed zamknięciem programu należy zamknąć wszystkie okna.", "Otwarte okna", MessageBoxButton.OK, MessageBoxImage.Warning);
                e.Cancel = true;
                return;
            }
            if (UiMessageBox.Show("Czy na pewno chcesz zakończyć pracę z programem?", "Pytanie", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                e.Cancel = true;
                return;
            }
            var args = new UiApplicationEventArgs(this);
            UiApplicationEvent.OnApplicationClosing(args);
            if (args.Cancel)
            {
                e.Cancel = true;
                return;
            }
            LayoutPanels.Where(lp => !lp.IsClosed).ForEach(lp => lp.StoreState(false));
            Application.Current.Shutdown();
        }

        /// <summary> Odświeża NavBar i czyści bufor szablonów. </summary>
        public void ReloadWindowHost()
        {
            // Runs on the UI thread. It clears the template name cache and the navigation items,
            // then loads the items again.
            DispatcherInvoke(() =>
            {
                TemplProvider.ClearTemplateNamesCache();
                ClearNavBarItems();
                navigationControl.LoadNavBarItems();
                navigationControl.paneView.IsExpanded = false; //aby odświeżyć nowo dodane elementy
                navigationControl.paneView.IsExpanded = true;
            });
        }

        private void ClearNavBarItems()
        {
            // Clears the template cache as well as the nav bar groups, and resets the navigation
            // search control.
            TemplProvider.ClearTemplateCache();

            NavBar.Groups.Clear();
            navigationControl.searchControl.ResetButtonClick(null, null);
        }

        private void LayoutManagerOnDockItemClosing(object sender, ItemCancelEventArgs e)
        {
            (e.Item as UiLayoutPanel ?? LayoutPanels.FirstOrDefault(pl => pl.Name == e.Item.Name))?.OnClosing();
            bool single = e.Item is UiFloatWindow;
            FloatGroup floatGroup = e.Item as FloatGroup;
            if (!single && floatGroup == null)
                return;

            // For a float group, only the first UiFloatWindow found inside it is checked and has
            // its state stored.
            UiFloatWindow window = single ? (UiFloatWindow)e.Item : LayoutItemsHelper.GetItems((FloatGroup)e.Item).OfType<UiFloatWindow>().FirstOrDefault();
            if (window == null)
                return;
            // A window that refuses to close cancels the event and clears
            // AllowCloseDocumentPanels. A window that may close saves its state first.
            if (window.IsClosingDisallowed())
            {
                e.Cancel = true;
                AllowCloseDocumentPanels = false;
                return;
            }
            window.StoreState();
            AllowCloseDocumentPanels = true;
        }

        /// <summary>
        /// Closing a plain layout panel only updates its toolbar check button. A document panel is
        /// fully cleaned up, and closing a float group cleans up every document panel it contained.
        /// </summary>
        private void LayoutManagerDockItemClosed(object sender, DockItemClosedEventArgs e)
        {
            if (!(e.Item is DocumentPanel) && e.Item is LayoutPanel)
                SetButtonState(e.Item);
            else if (e.Item is DocumentPanel)
                CloseDocumentPanel(e.Item as DocumentPanel);
            else if (e.Item is FloatGroup)
                foreach (var panel in e.AffectedItems.OfType<DocumentPanel>())
                    CloseDocumentPanel(panel);
        }

        private void CloseUiFloatWindow(UiFloatWindow uiFloatWindow)
        {
            uiFloatWindow.Close();
        }

        /// <summary> Ustala wygląd RadioButton w zawisłości od stanu panelu. </summary>
        private void SetViewButtonsState()
        {
            foreach (BaseLayoutItem panel in layoutManager.GetItems().OfType<LayoutPanel>())
                SetButtonState(panel);
        }

        private void SetButtonState(BaseLayoutItem panel)
        {
            // Buttons are matched by naming convention. For example, panel "messPanel" maps to
            // button "bmessPanel". Panels without a matching BarCheckItem are ignored.
            string buttonName = "b" + panel.Name;
            if (!(barManager.Items.FirstOrDefault(but => but.Name == buttonName) is BarCheckItem button))
                return;

            button.IsChecked = !panel.IsClosed;
        }

        /// <summary>
        /// Closes a floating window first if the panel is one, then closes the panel, removes it
        /// from the dock controller and the document group, and clears the data sources of its
        /// view.
        /// </summary>
        private void CloseDocumentPanel(LayoutPanel documentPanel)
        {
            if (documentPanel is UiFloatWindow win)
                CloseUiFloatWindow(win);
            _dockController.Close(documentPanel);
            _dockController.RemovePanel(documentPanel);
            documentGroup.Remove(documentPanel);
            ClearView(documentPanel, true);
        }

        /// <summary>
        /// Acts only when the holder's view content is a Grid and clearDataSource is true. For each
        /// listed control type, the first such child of the grid has its data source cleared.
        /// </summary>
        private static void ClearView(LayoutPanel documentPanel, bool clearDataSource)
        {
            var view = (documentPanel?.Content as ViewHolder)?.View;
            if (view?.Content is Grid grid && clearDataSource)
            {
                ClearDataSource<UiDataGridControlBase>(grid);
                ClearDataSource<UiQueryReportControl>(grid);
                ClearDataSource<UiDbObjectReportControl>(grid);
                ClearDataSource<UiPivotReportControl>(grid);
                ClearDataSource<UiPivotGridControl>(grid);
                ClearDataSource<UiGridReportControl>(grid);
                ClearDataSource<UiGaugeReportControl>(grid);
            }
        }

        private static void ClearDataSource<T>(Panel panel) where T : UiViewUserControl
        {
            panel.Children.OfType<T>().FirstOrDefault()?.ClearDataSource();
        }

        /// <summary>
        /// The panel's closed status is synced before the check. A closed panel is shown through
        /// its entry in LayoutPanels with the same name, and an open one is closed.
        /// </summary>
        public void TogglePanel(LayoutPanel layoutPanel)
        {
            if (layoutPanel == null)
                return;
            (layoutPanel as UiLayoutPanel)?.UpdateCloseStatus();
            if (layoutPanel.IsClosed)
                ShowPanel(LayoutPanels.FirstOrDefault(pl => pl.Name == layoutPanel.Name));
            else
                ClosePanel(layoutPanel);
        }

        /// <summary>
        /// Maps a serializable panel to the layout-manager LayoutPanel with the same name, or null
        /// if none matches.
        /// </summary>
        private LayoutPanel GetLayoutPanel(ISerializableItem layoutPanel)
        {
            return layoutManager.GetItems().OfType<LayoutPanel>().FirstOrDefault(it => it.Name == layoutPanel.Name);
        }

        private void ShowPanel(UiLayoutPanel uiLayoutPanel)
        {
            // With a dock controller present, the panel restores its own saved state as visible.
            if (_dockController != null)
                uiLayoutPanel.RestoreState(true);
            else
                _dockController.Restore(uiLayoutPanel.LayoutPanel);
        }

        /// <summary> Metoda zamykająca panel klient nie może używać nazw panelu tylko obiektu BaseLayoutItem. </summary>
        private void ClosePanel(BaseLayoutItem layoutPanel)
        {
            if (_dockController == null)
                return;

            UiLayoutPanel uiLayoutPanel = layoutPanel as UiLayoutPanel;
            _dockController.Close(uiLayoutPanel?.LayoutPanel ?? layoutPanel);
        }

        /// <summary>
        /// Reloads the current view when focus moves to a plain document tab, meaning a
        /// DocumentPanel that is not a UiDockForm. Example: tab A, then a form, then tab B. Leaving
        /// A for the form stores "A" in _previousTabName. Moving from the form to B then compares B
        /// with A: if they are the same nothing happens, otherwise the view is reloaded and the
        /// grid focused.
        /// </summary>
        private void LayoutManagerDockItemActivated(object sender, DockItemActivatedEventArgs e)
        {
            bool oldIsDoc = e.OldItem is DocumentPanel;
            bool itemIsDoc = e.Item is DocumentPanel;
            if (!oldIsDoc && (!itemIsDoc || e.Item is UiDockForm))
                return;
            if (e.OldItem is UiDockForm)
            {
                if (!itemIsDoc || e.Item is UiDockForm) return;
            }
            else if (oldIsDoc)
            {
                if (!itemIsDoc || e.Item is UiDockForm)
                {
                    // Leaving a plain tab for a non-tab item only records the tab's name for
                    // later.
                    SetPreviousTabName(e.OldItem.Name);
                    return;
                }
            }
            DocumentPanel previus = (oldIsDoc && !(e.OldItem is UiDockForm)) ? (DocumentPanel)e.OldItem : layoutManager.GetItem(_previousTabName) as DocumentPanel;
            if (previus != null)
            {
                if (previus.Name == e.Item.Name)
                    return;
                ClearView(previus, false);
            }

            SetPanelsContent((DocumentPanel)e.Item);

            // fix for standard modal window cannot be focused when there are other tool windows opened
            if (layoutManager.FloatGroups != null && layoutManager.FloatGroups.Any())
                FocusPanelWhenFloating(e.Item.Name);
        }

        private void FocusPanelWhenFloating(string panelName)
        {
            // Only the first float group that contains a document panel with that name is brought
            // to the front.
            foreach (FloatGroup floatGroup in layoutManager.FloatGroups.Where(floatGroup => GetDocumentPanel(floatGroup, panelName) != null))
            {
                BringToFront(floatGroup);
                return;
            }
        }

        public void BringToFront(BaseLayoutItem layoutItem)
        {
            if (layoutItem != null)
                layoutManager.BringToFront(layoutItem);
        }

        private void ActivateItem(BaseLayoutItem layoutItem)
        {
            if (layoutItem != null)
                layoutManager.Activate(layoutItem);
        }

        private static DocumentPanel GetDocumentPanel(FloatGroup floatGroup, string panelName)
        {
            return floatGroup.Items.OfType<DocumentPanel>().FirstOrDefault(item => item.Name == panelName);
        }

        /// <summary>
        /// The name is kept only if a document group or a float group still contains an item with
        /// that name. Otherwise it is cleared to null.
        /// </summary>
        private void SetPreviousTabName(string oldTabName)
        {
            _previousTabName = null;
            if (DocumentGroups.Select(baseLayoutItem => baseLayoutItem).SelectMany(docGroup => docGroup.Items)
                .Any(item => item.Name == oldTabName))
            {
                _previousTabName = oldTabName;
                return;
            }

            if (layoutManager.FloatGroups == null)
                return;

            if (layoutManager.FloatGroups.Count == 0)
                return;

            if (layoutManager.FloatGroups.All(floatGroup => GetDocumentPanel(floatGroup, oldTabName) == null))
                return;

            _previousTabName = oldTabName;
        }

        /// <summary>
        /// Does nothing for null panels, floating windows or when there is no current view.
        /// Otherwise it reloads the current view and queues grid focus.
        /// </summary>
        private void SetPanelsContent(ContentItem docPanel)
        {
            if (docPanel == null)
                return;
            if (docPanel is UiFloatWindow)
                return;

            if (CurrentView == null)
                return;

            CurrentView.Reload();
            FocusGrid();
        }

        /// <summary> Przywraca lub chowa panel nawigacji.</summary>
        private void BNavigationPanelClick(object sender, ItemClickEventArgs e)
        {
            TogglePanel(navBarPane);
        }

        /// <summary> Przywraca lub chowa panel LogHistoryViewer.</summary>
        private void BLogPanelClick(object sender, ItemClickEventArgs e)
        {
            TogglePanel(logPanel);
        }

        /// <summary>
        /// A dragged document panel shows only the center dock hint over a document group and no
        /// hints anywhere else. Other dragged items keep their default hints.
        /// </summary>
        private void LayoutManagerShowingDockHints(object sender, ShowingDockHintsEventArgs e)
        {
            if (!(e.DraggingSource is DocumentPanel))
                return;
            if (e.DraggingTarget is DocumentGroup)
            {
                e.Hide(DockGuide.Left);
                e.Hide(DockGuide.Right);
                e.Hide(DockGuide.Top);
                e.Hide(DockGuide.Bottom);
            }
            else
                e.HideAll();
        }

        /// <summary>
        /// The form joins previewGroup before it is floated. NaN positions become 0, and a
        /// maximized window state is applied through the MDI controller.
        /// </summary>
        public void AddForm(UiFloatWindow formView)
        {
            previewGroup.Add(formView);
            formView.FloatSize = new Size(formView.FloatWidth, formView.FloatHeight);
            FloatGroup floatGroup = _dockController.Float(formView);

            double left = Double.IsNaN(formView.Left) ? 0 : formView.Left;
            double top = Double.IsNaN(formView.Top) ? 0 : formView.Top;
            floatGroup.FloatLocation = new Point(left, top);
            if (formView.WindowState == WindowState.Maximized)
                layoutManager.MDIController.Maximize(formView);
        }

        /// <summary>
        /// Runs on the UI thread. It enables or disables every document panel except the one named
        /// by name and the new-tab panel, along with the navigation pane, its groups and items, and
        /// every toolbar.
        /// </summary>
        public void SetDocumentPanelsEnabled(bool isEnabled, string name = null)
        {
            DispatcherInvoke(() =>
            {
                foreach (var panel in layoutManager.GetItems().OfType<DocumentPanel>().Where(baseLayoutItem => baseLayoutItem.Name != name && baseLayoutItem.Name != NewTabName))
                {
                    panel.AllowActivate = panel.AllowDrag = panel.AllowClose = isEnabled;
                    panel.IsEnabled = isEnabled;
                }
                navigationControl.navBarControl.IsEnabled = navBarPane.IsEnabled = isEnabled;
                var grs = navigationControl.navBarControl.Groups;
                grs.ForEach(gr => gr.IsEnabled = isEnabled);
                grs.SelectMany(gr => gr.Items).OfType<NavBarItemEx>().ForEach(it => it.IsEnabled = isEnabled);
                foreach (var bar in BarManager.Bars)
                {
                    bar.IsEnabled = isEnabled;
                }
            });
        }

        public void CloseForm(UiFloatWindow uiForm)
        {
            _dockController.Close(uiForm);
        }

        /// <summary>
        /// NotMergableDocumentPanel items may dock only into documentGroup. Example for a fill dock
        /// into that group: two tabs with caption widths 100 and 80 give (100+14)+(80+14)=208. The
        /// dock is then allowed only when the mouse X, measured against the new-tab panel, is at
        /// most 208, so drops past the tab captions are cancelled.
        /// </summary>
        private void LayoutManagerDockItemEndDocking(object sender, DockItemDockingEventArgs e)
        {
            var baseLayoutItem = e.Item;
            bool isRootGroup = Equals(e.DockTarget, documentGroup);
            if (baseLayoutItem is NotMergableDocumentPanel && !isRootGroup)
            {
                e.Cancel = true;
                return;
            }

            if (!(baseLayoutItem is DocumentPanel) || e.DockType != DockType.Fill ||
                !isRootGroup) return;
            var layoutItems = documentGroup.Items;
            var allCaptionWidths = layoutItems.Sum(it => it.HasDesiredCaptionWidth ? it.DesiredCaptionWidth + PanelCatpionBorder : 0);

            if (Mouse.GetPosition(layoutItems.FirstOrDefault(it => it.Name == NewTabName)).X <= allCaptionWidths)
                return;

            e.Cancel = true;
        }

        /// <summary>
        /// Cancels any attempt to activate the panel named NewTabName, so it never becomes the
        /// active tab.
        /// </summary>
        private void LayoutManagerOnDockItemActivating(object sender, ItemCancelEventArgs e)
        {
            if (e.Item.Name != NewTabName)
                return;

            e.Cancel = true;
        }

        private void ActivateDockItem(BaseLayoutItem panel)
        {
            layoutManager.DockController?.Activate(panel);
        }

        /// <summary>
        /// Set by CreateStartView. IsStartDesign and StartPageVisible read it.
        /// </summary>
        internal UiLayoutView _startPage;
        private UiLayoutPanel _messengerPanel;

        /// <summary>
        /// Creates a new tab named with a unique "dc" prefix. It shows the given view if there is
        /// one, and always fills the navigation bar with no container.
        /// </summary>
        private void AddNewDocumentPanel(string caption = "Nowa karta", UiView view = null)
        {
            ViewHolder tab = new ViewHolder();
            var docPanel = new NotMergableDocumentPanel(tab, ("dc").GetUniqueName() , caption);
            if (view != null)
                tab.SetView(view, caption);
            tab.FillNavigationBar(null, false);

            AddDocumentPanel(docPanel);
        }

        private void AddDocumentPanel(NotMergableDocumentPanel docPanel)
        {
            // Inserts at Count - 1, before the group's current last item, so that item stays at
            // the end. For example, with 3 items the new panel goes to index 2.
            layoutManager.DockController.Insert(documentGroup, docPanel, documentGroup.Items.Count - 1);
            layoutManager.DockController.Activate(docPanel);
        }

        private void LayoutManager_OnLayoutItemActivated(object sender, LayoutItemActivatedEventArgs ea)
        {
            // Activates the first floating window that is not already active.
            layoutManager.GetItems().OfType<UiFloatWindow>().FirstOrDefault(p => p != sender && !p.IsActive)?.Activate();
        }

        private void LayoutManager_OnShowingMenu(object sender, ShowingMenuEventArgs e)
        {
            if (!(e.TargetElement is DocumentPanel panel))
                return;
            // Removes the pin command from a tab's context menu when the tab's pin button is
            // hidden.
            if (!(bool)panel.GetValue(DocumentGroup.ShowPinButtonProperty))
                e.ActionList.Add(new RemoveBarItemAction() { ItemName = "MenuItemPinTab" });
        }

        public static void SetStatus(string message)
        {
            // Writes the message to the status bar of the window held in Instance.
            Instance.statusText.Content = message;
        }
        #endregion
    }
}
