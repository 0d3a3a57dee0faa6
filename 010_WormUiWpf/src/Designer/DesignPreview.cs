/*
 * Lets a user design the form layout of an object type inside a WPF control. It loads a
 * UiContainer from default, per-user or per-role storage and renders it through
 * UiFormView.FillForm. Users can select, drag and drop controls into empty placeholder cells,
 * reorder tabs, and edit properties in a separate properties panel. The mouse handlers share
 * state: preview-down arms a tab or element drag, mouse-move moves the tab or element, and
 * mouse-up clears both flags and selects what was clicked. Adding a tab, property edits passed
 * back as a callback, and applying the source text all rebuild the whole view through
 * ReloadTemplate. Saving writes the serialized container and raises TemplateSaved.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Grid;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Highlighting;
using Worm.Authentication;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.Helpers;
using Worm.Ui.Wpf.UiControls;
using Worm.Ui.Wpf.Views;

#endregion

namespace Worm.Ui.Wpf.Designer
{
    /// <summary>
    ///     Interaction logic for DesignPreview.xaml
    /// </summary>
    public partial class DesignPreview : UserControl, IPropertyDropalbeControl, IDisposable
    {
        #region Fields

        /// <summary>
        /// The object being designed, passed to FillForm and to every PropertyItem; when
        /// LoadPreview(object) receives a Type, the Type itself is kept here.
        /// </summary>
        public object ObjInstance;
        /// <summary>
        /// Its Name is the template name used to look up and save forms.
        /// </summary>
        public Type ObjType;

        /// <summary>
        /// Null means the default view (IsDefaultView); otherwise it decides whether forms are
        /// loaded and saved under a role id or a user id.
        /// </summary>
        public DesignerUserRoleItem UserOrRole;
        /// <summary>
        /// Set to true in LoadPreviewInternal when the container is internal; nothing in this class
        /// sets it back to false.
        /// </summary>
        public bool IsInternal;

        /// <summary>
        /// Control picked up on preview mouse-down and moved cell by cell during mouse-move;
        /// DropElement sets it back to null.
        /// </summary>
        internal UiUserControl DroppedElement;
        /// <summary>
        /// Currently selected control; drives the red border, the property grid, code highlighting
        /// and refocusing after a reload.
        /// </summary>
        internal UiUserControl FocusedElement;
        /// <summary>
        /// Empty placeholder under the last click, cleared at the start of each SelectElement.
        /// </summary>
        internal Placeholder FocusedPlaceholder;
        internal UiPanel CurrentPanel;
        /// <summary>
        /// When non-null, SelectElement also records the placeholder under the click.
        /// </summary>
        internal UiUserControl StoredElement;
        /// <summary>
        /// Single red highlight that SetBorder and SetPanelBorder move between grids; it has at
        /// most one parent at a time.
        /// </summary>
        internal Border Border;
        /// <summary>
        /// Index of the selected tab, restored after each reload and used to pick CurrentPanel
        /// among the UiPanel items.
        /// </summary>
        internal int SelectedTab;
        internal DesignPreviewControlProperties DesignPreviewProperties;

        /// <summary>
        /// Suppresses HasChanged for the very first ReloadTemplate, so merely opening the designer
        /// is not reported as a change.
        /// </summary>
        private bool _firstLoaded = true;

        /// <summary>
        /// Replaced on every ReloadTemplate, which is why drop handlers are re-subscribed there.
        /// </summary>
        private UiFormView _uiFormView;
        /// <summary>
        /// Tab header grabbed on mouse-down; tab reordering moves other tabs into its slot.
        /// </summary>
        private DXTabItem _currentDxPanel;
        private readonly DesignerConetxMenuCreator _conetxMenuCreator;
        private bool _dragStart;
        private bool _tabDragStarted;
        private UiContainer _formContainer;

        #endregion

        #region Constructors

        public DesignPreview()
        {
            // Named XAML elements such as btnSettingsPanel exist only after InitializeComponent
            // has run.
            InitializeComponent();
            _conetxMenuCreator = new DesignerConetxMenuCreator(this);
            btnSettingsPanel.DataContext = WindowHost;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised through OnHasChanged on every reload after the first, on each tab-drag move and
        /// on each selection click.
        /// </summary>
        public event DesignPreviewEventHandler HasChanged;

        public event DesignPreviewEventHandler DesignCanceled;

        public event DesignPreviewEventHandler TemplateSaved;

        #endregion

        #region Properties

        /// <summary>
        /// Valid only once ReloadTemplate has created _uiFormView; earlier access throws a
        /// NullReferenceException.
        /// </summary>
        private DXTabControl TabControl => _uiFormView.TabControl;

        internal UiContainer FormContainer
        {
            get => _formContainer;
            // Pushes the new container into the current view, so the view and this designer keep
            // working on the same object.
            set
            {
                _formContainer = value;
                if (_uiFormView != null)
                    _uiFormView.Container = _formContainer;
            }
        }

        private DXTabItem CurrentTabItem => (DXTabItem)TabControl.SelectedItem;

        private WindowHost WindowHost => WindowHost.Instance;

        #endregion       


        #region Methods
       
        /// <summary>
        /// Accepts either an instance or a Type; a null instance is ignored. An explicit container
        /// skips the storage lookup, otherwise the form is fetched for the resolved type.
        /// </summary>
        public void LoadPreview(object instance, UiContainer container=null)
        {
            if (instance == null)
                return;
            ObjInstance = instance;
            ObjType = instance is Type ? (Type) instance : instance.GetType().GetGenericObjectType();
            if (container!=null)
            {
                FormContainer = container;
            }
            else
            {
                SetContainer(ObjType, null);
            }
            LoadPreviewInternal();
        }

        /// <summary>
        /// Builds a fresh instance with Activator.CreateInstance, so the type needs a public
        /// parameterless constructor. FormContainer is replaced by the stored form, not kept from
        /// the current session.
        /// </summary>
        private void LoadPreview(Type objType, string formName = null)
        {
            SetContainer(objType, formName); 
            ObjInstance = Activator.CreateInstance(objType);
            ObjType = objType;
            LoadPreviewInternal();
        }

        /// <summary>
        /// Non-default views ask UserView for the role or user form by type name, owner id and form
        /// name. The default view loads all default forms and picks the main form when no name is
        /// given, else the form with that name. No match leaves FormContainer null, which
        /// ReloadTemplate shows as a create prompt.
        /// </summary>
        private void SetContainer(Type objType, string formName)
        {
            if (!IsDefaultView)
                FormContainer = UserOrRole.IsRole
                    ? UserView.GetRoleForm(objType.Name, UserOrRole.Role.Id, formName)
                    : UserView.GetUserForm(objType.Name, UserOrRole.User.Id, formName);
            else
            {
                var forms = UserView.LoadDefaultForms(objType.Name);
                FormContainer = string.IsNullOrEmpty(formName)
                    ? forms.FirstOrDefault(f => f.IsMainForm)
                    : forms.FirstOrDefault(f => f.Name == formName);
            }
        }

        #region Save template and and chabge user

        /// <summary>
        /// Routes to the default store when no user or role is set, otherwise to the owner's
        /// template.
        /// </summary>
        public void SaveTemplate()
        {
            if (IsDefaultView)
            {
                SaveDefaultView();
            }
            else
            {
                SaveUserTemplate();
            }
        }

        private void SaveDefaultView()
        {
            TemplateHelper.SaveDefaultView(FormContainer);
        }

        /// <summary>
        /// TemplateHelper.SaveUserTemplate receives the container name and the hosting form. The
        /// template cache for the object name is cleared only when it reports a successful save, so
        /// later loads read the new content.
        /// </summary>
        private void SaveWithChoose()
        {
            var container = FormContainer;
            if (container == null)
                return;
            var viewName = container.Name;
            var hasSaved = TemplateHelper.SaveUserTemplate(container, viewName,_uiFormView?.ParentForm);
            if (hasSaved)
                UiView.TemplateProvider.ClearTemplateCache(container.ObjectName);
        }

        /// <summary>
        /// Exactly one of the two ids is non-null, depending on whether a role or a user is being
        /// edited.
        /// </summary>
        private void SaveUserTemplate()
        {
            var userId = UserOrRole.IsRole ? (int?) null : UserOrRole.User.Id;
            var roleId = UserOrRole.IsRole ? UserOrRole.Role.Id : (int?) null;
            SaveUserTemplate(userId, roleId);
        }

        /// <summary>
        /// Requires FormContainer to be set. Fetches or creates the stored record, then overwrites
        /// its content with the serialized container. The record's Name gets the ObjectName and
        /// ViewName gets the container's Name.
        /// </summary>
        private void SaveUserTemplate(int? userId, int? roleId)
        {
            var container = FormContainer;
            var viewName = container.Name;
            var templateName = container.ObjectName;
            var dbView = UserView.GetOrCreate(userId, roleId, viewName, templateName);
            var bytes = TemplateProvider.SerializeContainer(container);
            dbView.Content = bytes;
            dbView.RoleId = roleId;
            dbView.UserId = userId;
            dbView.Name = templateName;
            dbView.ViewName = viewName;
            dbView.Save();
        }

        /// <summary>
        /// The dialog is opened through Dispatcher.BeginInvoke, so it appears after the current
        /// click has finished processing. On OK the preview is reloaded for the chosen owner.
        /// </summary>
        private void ChangeUserRole()
        {
            var wind = new UserChooserWindow(FormContainer, UserOrRole, true)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Owner = this.Owner
            };
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (wind.ShowDialog() == true)
                {
                    WaitWindow.BeginLongOperation("Trwa ładowanie projektanta okna");
                    UserOrRole = wind.UserRoleItem;
                    LoadPreview(ObjType);
                    WaitWindow.EndLongOperation();
                }
            }));
        }

        #endregion

        /// <summary>
        /// Order matters here. The border must exist before ReloadTemplate may call SetBorder, and
        /// DesignPreviewProperties must be created before ReloadTemplate touches gcProperties. The
        /// source text is filled last, from the loaded container.
        /// </summary>
        private void LoadPreviewInternal()
        {
            if (FormContainer != null && FormContainer.IsInternal)
                IsInternal = true;

            UiControlCore.CreateDragPopup();

            InitBorder();
            ViewContent.PreviewMouseRightButtonUp += ViewContentMouseRightButtonUp;

            SetPanels();
            ReloadTemplate();
            // The control list is built only after the template has been rendered.
            DesignPreviewProperties.InitControlList();
            txtSourceCode.Text = Encoding.UTF8.GetString(TemplateProvider.SerializeContainer(FormContainer));
        }

        private void SetPanels()
        {
            DesignPreviewProperties = new DesignPreviewControlProperties(this);
        }

        private void OnHasChanged()
        {
            HasChanged?.Invoke(this);
        }
        #region Adding new tab


        /// <summary>
        /// When no container exists yet, a new one covering all container types is created, titled
        /// from the type's summary or its name. The new panel becomes CurrentPanel, and the reload
        /// renders it as a tab.
        /// </summary>
        private void AddNewTab()
        {
            var container = FormContainer;
            if (container== null)
            {                           
                container = new UiContainer
                {
                    ContainerType = UiContainerType.All,
                    Text = XmlSummary.Instance.Get(ObjType) ?? ObjType.Name,
                    ObjectName = ObjType.Name
                };
                FormContainer = container;
            }
            var panel = new UiPanel { Text = "Nowa zakładka" };
            container.Items.Add(panel);
            CurrentPanel = panel;
            ReloadTemplate();
        }

        #endregion

        #region Rendering Template
        /// <summary>
        /// Rebuilds the whole view from FormContainer. It creates a new UiFormView, wires drop
        /// events, fills it, appends a "+" tab, restores the tab selection, then optionally
        /// refocuses a control by its template name.
        /// </summary>
        public void ReloadTemplate(string elementNameToFocus=null)
        {
            WaitWindow.BeginLongOperation("Ładowanie szablonu obiektu");
            if (_firstLoaded)
                _firstLoaded = false;
            else
                OnHasChanged();
            var container = FormContainer;
            _uiFormView = new UiFormView { Container = container };
            InitDropEvents();
            // Detached while tabs are rebuilt so filling the tab control cannot overwrite
            // SelectedTab; it is reattached after the "+" tab is added.
            TabControl.SelectionChanged -= TabControlSelectionChanged;
            _uiFormView = _uiFormView.FillForm(ObjInstance, true, container);
           

            // A Tag of false marks the "+" tab. The drag and selection handlers test for it and
            // ignore this tab; pressing it adds a panel through its own handler.
            var newTabItem = new DXTabItem { Tag = false, Header = "+", ToolTip = "Dodaj nową zakładkę" };
            newTabItem.PreviewMouseLeftButtonDown += (se, a) => { AddNewTab(); };
            TabControl.Items.Add(newTabItem);

            TabControl.SelectionChanged += TabControlSelectionChanged;
            // Restores the remembered index only when the control already has a selection.
            if (TabControl.SelectedIndex != -1)
                TabControl.SelectedIndex = SelectedTab;

            ViewContent.Children.Clear();
            ViewContent.Children.Add(_uiFormView);

            // Without a container only the create prompt is shown; CreateNewFormInfo ends the wait
            // operation for this path.
            if (container==null)
            {
                CreateNewFormInfo();
                return;
            }
            if (container.Items.Count > 0)
            {
                // Only the UiPanel items are indexed, the same way TabControlSelectionChanged
                // looks them up.
                CurrentPanel = container.Items.OfType<UiPanel>().ElementAtOrDefault(SelectedTab);
            }
            else
            {
                // With no items there is nothing to edit, so the property grid is emptied.
                DesignPreviewProperties.gcProperties.ItemsSource = null;
            }

            // Searches only the direct children of the current tab's grid and takes the first
            // control whose template name matches.
            if (!string.IsNullOrEmpty(elementNameToFocus))
            {
                var gr = GetCurrentGrid();
                var uiElement = gr?.Children.OfType<UiUserControl>().FirstOrDefault(e => e.ControlTemplate.Name == elementNameToFocus);
                if (uiElement != null)
                {
                    FocusedElement = uiElement;
                    if (uiElement is UiFormView)
                        SetFormProperties(uiElement);
                    else
                        SetProperties(uiElement);
                    SetBorder(uiElement);
                    SetExtendedProperties();
                }
            }
            CreateElementList();
            // The owner part shows the default marker, the role name or the user's login name.
            bsiInfo.Content = "Szablon: " +container.ObjectName + " Okno:" +container.Name +
                              " Właściciel:" + (IsDefaultView ? "Domyślny" : UserOrRole.IsRole ? UserOrRole.Role.Name : UserOrRole.User.LoginName);
            WaitWindow.EndLongOperation();
        }

        /// <summary>
        /// No user or role chosen means the shared default view is being edited.
        /// </summary>
        private bool IsDefaultView => UserOrRole == null;

        /// <summary>
        /// Shows a clickable message in place of the form. Hovering switches to a hand cursor and
        /// underlines the text, and clicking creates the first tab. The cursor captured at creation
        /// is restored on leave and on click.
        /// </summary>
        private void CreateNewFormInfo()
        {
            ViewContent.Children.Clear();
            var t = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Text = "Szablon nie zawiera interfejsu okna" + Environment.NewLine + "Kliknij aby utworzyć",
                Foreground = System.Windows.Media.Brushes.White,
                FontWeight = FontWeights.Bold,
                TextAlignment = TextAlignment.Center
            };
            var currentCursor = Cursor;
            t.MouseEnter += (sender, e) =>
            {
                Cursor = Cursors.Hand;
                ((TextBlock)sender).TextDecorations = TextDecorations.Underline;
            };
            t.MouseLeave += (sender, e) =>
            {
                Cursor = currentCursor;
                ((TextBlock)sender).TextDecorations = new TextDecorationCollection();
            };
            t.MouseLeftButtonUp += (sender, e) =>
            {
                AddNewTab();
                Cursor = currentCursor;
            };
            ViewContent.Children.Add(t);
            DesignPreviewProperties.gcProperties.ItemsSource = null;
            WaitWindow.EndLongOperation();
        }

        /// <summary>
        /// A fresh hidden border is created on each load; SetBorder makes it visible once something
        /// is selected.
        /// </summary>
        private void InitBorder()
        {
            Border = new Border
            {
                BorderThickness = new Thickness(2),
                BorderBrush = System.Windows.Media.Brushes.Red,
                Visibility = Visibility.Hidden
            };
        }

        /// <summary>
        /// Exactly one of the two toolbars is visible.
        /// </summary>
        public void ShowToolBar(bool showMain)
        {
            mainBar.Visible = showMain;
            instantBar.Visible = !showMain;
        }

        /// <summary>
        /// Unsubscribing before subscribing prevents duplicate handlers when the same view instance
        /// is wired twice.
        /// </summary>
        private void InitDropEvents()
        {
            if (ObjInstance == null)
                return;
            UnsubscribeDropEvents();
            SubscribeDropEvents();
        }

        /// <summary>
        /// Effects are only chosen in DragOver; leaving resets them to None.
        /// </summary>
        private void _uiFormView_DragLeave(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// Entering reports None until DragOver has checked the target cell.
        /// </summary>
        private static void UiFormView_DragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        private void UiFormViewDragOver(object sender, DragEventArgs e)
        {
            CanDropElement(e);
        }

        /// <summary>
        /// Positions are taken relative to the parent of the first placeholder. A drop is allowed
        /// only when the point lies on an empty placeholder and on no control: over an empty cell
        /// the effect becomes Move, over an occupied cell None. With no placeholder at all it
        /// returns false without marking the event handled.
        /// </summary>
        private bool CanDropElement(DragEventArgs e)
        {
            var emptyPlaceHolder = _uiFormView.FindVisualChildren<Placeholder>().FirstOrDefault();
            if (emptyPlaceHolder == null)
                return false;
            var parent = emptyPlaceHolder.Parent as FrameworkElement;
            var canDrop = false;
            if (parent != null)
            {
                var p = e.GetPosition(parent);
                canDrop = GetEmptyElementByPiont(p) != null && GetUiUserControlByPiont(p) == null;
                e.Effects = canDrop ? DragDropEffects.Move : DragDropEffects.None;
            }

            e.Handled = true;
            return canDrop;
        }

        /// <summary>
        /// Runs the normal selection first, so the context menu is built for the kind of element
        /// that was hit.
        /// </summary>
        private void ViewContentMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            _conetxMenuCreator.Init(SelectElement(e));
        }

        public UiUserControl GetFocusedElement()
        {
            return FocusedElement;
        }

        private void UiFormViewDrop(object sender, DragEventArgs e)
        {
            DropElement(e);
        }

        /// <summary>
        /// Handles a DesignerUiControl payload. It finds the empty placeholder under the point and
        /// takes its grid row and column. It writes them into both the control's template and the
        /// visual control, then adds the template to the placeholder's container and re-sorts it.
        /// Finally it adds the control to the grid and selects it.
        /// </summary>
        private void DropElement(DragEventArgs e)
        {
            var dsCtrl = e.Data.GetData(typeof(DesignerUiControl)) as DesignerUiControl;
            if (dsCtrl == null)
                return;

            var emptyPlaceHolder = _uiFormView.FindVisualChildren<Placeholder>().FirstOrDefault();
            if (emptyPlaceHolder == null)
                return;
            var parent = emptyPlaceHolder.Parent as FrameworkElement;
            if (parent != null)
            {
                var p = e.GetPosition(parent);
                var uiControl = dsCtrl.Instance;
                var froundPlaceHolder = GetEmptyElementByPiont(p);
                if (!(froundPlaceHolder?.Parent is Grid gridParent))
                    return;
                var col = Grid.GetColumn(froundPlaceHolder);
                var row = Grid.GetRow(froundPlaceHolder);

                // Data grid and pivot grid controls need a sized row; AskWhenRowIsInvalid returns
                // true when the user declines, and the drop is abandoned.
                if (uiControl is UiDataGridControlBase || uiControl is UiPivotGridControl)
                    if (AskWhenRowIsInvalid(row, gridParent))
                        return;
                uiControl.ControlTemplate.Container = FormContainer;
                // Without a form container the drop stops before anything is added to the grid or
                // the template.
                if (uiControl.ControlTemplate.Container == null)
                    return;
                uiControl.Background = System.Windows.Media.Brushes.White;
                uiControl.ControlTemplate.Row = row;
                uiControl.ControlTemplate.Column = col;
                Grid.SetRow(uiControl, row);
                Grid.SetColumn(uiControl, col);
                froundPlaceHolder.UiContainer.Items.Add(uiControl.ControlTemplate);
                // Keeps the container's items in the order PositionComparer defines after the new
                // item is appended.
                SortItems(froundPlaceHolder.UiContainer);
                gridParent.Children.Add(uiControl);
                FocusedElement = uiControl;
                SetProperties(uiControl);
                SetBorder(uiControl);
            }
            // Also forgets any element picked up by an earlier mouse-down.
            DroppedElement = null;
        }
        #region Sorting items

        /// <summary>
        /// Sorts the item list in place using PositionComparer.
        /// </summary>
        internal static void SortItems(UiContainer container)
        {
            container.Items.Sort(new PositionComparer());
        }

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Returns an empty string when the property or its DescriptionAttribute is missing.
        /// </summary>
        public static string GetPropertyDescription(UiElement propInstance, string propertyName)
        {
            var attr = GetPropertyAttribute<DescriptionAttribute>(propInstance, propertyName);
            return attr?.Description ?? "";
        }


        /// <summary>
        /// Returns an empty string when the property or its DisplayNameAttribute is missing.
        /// </summary>
        public static string GetPropertyDisplayName(UiElement propInstance, string propertyName)
        {
            var attr = GetPropertyAttribute<DisplayNameAttribute>(propInstance, propertyName);
            return attr?.DisplayName ?? "";
        }

        /// <summary>
        /// Looks up a public instance property by exact name and returns its first attribute of
        /// type T. A null instance or an unknown name yields default.
        /// </summary>
        private static T GetPropertyAttribute<T>(UiElement propInstance, string propertyName )
        {
            if (propInstance == null)
                return  default;
            var prop = propInstance.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(pr => pr.Name == propertyName);
            if (prop == null)
                return  default;
            return (T)prop.GetCustomAttributes(typeof(T), false).FirstOrDefault();
        }
        #endregion

        

        #region Events

        /// <summary>
        /// Returns true when the drop must be cancelled. For a row sized to content, the user is
        /// asked to switch it; on OK, both the live grid row and CurrentPanel's row definition
        /// become star-sized so the view and the template agree. The row must exist in both.
        /// </summary>
        internal bool AskWhenRowIsInvalid(int row, Grid gridParent)
        {
            if (gridParent.RowDefinitions[row].Height == GridLength.Auto)
            {
                if (UiMessageBox.Show(
                        "Dla 'Tabeli' oraz 'Tabeli przestawnej' szerokość wiersza nie może być ustawiona na 'Dopasowywanie do zawartości'" +
                        Environment.NewLine + "Czy chcesz zmienić szerokość wiersza na 'Dopasowywanie do siatki' ?",
                        "Nieprawidłowy wiersz", MessageBoxButton.OKCancel, MessageBoxImage.Warning) !=
                    MessageBoxResult.OK)
                    return true;
                gridParent.RowDefinitions[row].Height = new GridLength(1, GridUnitType.Star);
                CurrentPanel.RowDefinitions[row].Height = "*";
            }
            return false;
        }

        /// <summary>
        /// The index can point at the "+" tab, which has no panel. With three panels and "+" at
        /// index 3, the bounds check fails and CurrentPanel keeps its value.
        /// </summary>
        private void TabControlSelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            SelectedTab = TabControl.SelectedIndex;
            var container = FormContainer;
            if (container != null)
            {
                var panels = container.Items.OfType<UiPanel>().ToArray();
                if (SelectedTab >= 0 && SelectedTab < panels.Length)
                    CurrentPanel = panels[SelectedTab];
            }
            CreateElementList();
        }
        #endregion
        #region Create List of Elements
        /// <summary>
        /// Uses the selected tab item, whose content is either a Grid or a ScrollViewer wrapping
        /// one. Returns null while no panel is current.
        /// </summary>
        private Grid GetCurrentGrid()
        {
            if (CurrentPanel == null)
                return null;
            var grid =CurrentTabItem.Content as Grid;
            if (grid == null)
            {
                var scw = CurrentTabItem.Content as ScrollViewer;
                if (scw != null)
                    grid = scw.Content as Grid;
            }
            return grid;
                                  
        }

        /// <summary>
        /// Lists the grid's direct controls except script and action controls. The browser's
        /// ItemsSource is nulled first so the new list is always shown.
        /// </summary>
        public void CreateElementList()
        {
            var gr = GetCurrentGrid();
            if (gr == null)
                return;
            var elements = gr.Children.OfType<UiUserControl>().Where(i => !(i is UiScriptControl) && !(i is UiActionControl)).Select(uiUserControl => new DesignerUiControl(uiUserControl)).ToList();
            DesignPreviewProperties.objectBrowser.ItemsSource = null;
            DesignPreviewProperties.objectBrowser.ItemsSource = elements;
        }    
    #endregion

      

        /// <summary>
        /// Handles two drags. A tab drag reorders panels and tabs as the cursor crosses other
        /// headers. An element drag moves DroppedElement into the empty cell under the cursor.
        /// </summary>
        private void ViewContentMouseMove(object sender, MouseEventArgs e)
        {
            #region tab drag

            if (_tabDragStarted)
            {
                Cursor = Cursors.ScrollAll;
                OnHasChanged();
                var p = e.GetPosition(ViewContent);
                var tabItem = this.FindParentObject<DXTabItem>(p);
                // Hovering the "+" tab never triggers a reorder.
                if (tabItem?.Tag is bool b && !b)
                    return;
                if (tabItem != null)
                {
                    var currentListIndex = TabControl.Items.IndexOf(_currentDxPanel);
                    if (TabControl.Items.IndexOf(tabItem) == currentListIndex) return;
                    var cont = FormContainer;
                    if (cont != null)
                    {
                        // Panels are removed and later appended after the non-panel items. The
                        // hovered tab's panel, matched by Name, moves into the dragged tab's slot.
                        // With tabs A, B, C, dragging A over C gives C, A, B. Tab positions are
                        // assumed to match panel positions.
                        var pl = cont.Items.Where(i => i is UiPanel).ToList();
                        foreach (var element in pl)
                        {
                            cont.Items.Remove(cont.Items.FirstOrDefault(i => i.Name == element.Name));
                        }
                       
                        var targetPanel = pl.FirstOrDefault(i => i.Name == tabItem.Name);
                        pl.Remove(targetPanel);
                        TabControl.Items.Remove(tabItem);
                        pl.Insert(currentListIndex, targetPanel);
                        TabControl.Items.Insert(currentListIndex, tabItem);
                        cont.Items.AddRange(pl);
                    }
                    // Reselecting the dragged tab fires SelectionChanged, which updates
                    // SelectedTab and CurrentPanel.
                    TabControl.SelectedItem = _currentDxPanel;
                    return;
                }
            }
            #endregion
            #region _dragStart
            // Set by preview mouse-down and cleared in SelectElement on mouse-up.
            if (!_dragStart)
                return;

            var gridParent = GetGridParent();
            if (gridParent == null)
                return;

            var gridLocation = e.GetPosition(gridParent);

            var emptyPlaceHolder = GetEmptyElementByPiont(gridLocation);
            var uiUserControl = GetUiUserControlByPiont(gridLocation);
            // Over another control, or with no empty cell or element, the element stays put and a
            // "no" cursor is shown. Hovering over the dragged element itself leaves the cursor
            // unchanged.
            if (uiUserControl != null || emptyPlaceHolder == null || DroppedElement == null)
            {
                if (!Equals(uiUserControl, DroppedElement))
                    Cursor = Cursors.No;
                return;
            }
            Cursor = Cursors.ScrollAll;
            var col = Grid.GetColumn(emptyPlaceHolder);
            var row = Grid.GetRow(emptyPlaceHolder);
            // Grid-type controls are silently not moved into rows sized to content, matching the
            // check done when dropping.
            if (DroppedElement is UiDataGridControlBase || DroppedElement is UiPivotGridControl)
            {
                if (gridParent.RowDefinitions[row].Height == GridLength.Auto)
                    return;
            }

            Grid.SetColumn(DroppedElement, col);
            Grid.SetRow(DroppedElement, row);
            DroppedElement.ControlTemplate.Row = row;
            DroppedElement.ControlTemplate.Column = col;
            SortItems(emptyPlaceHolder.UiContainer);
            #endregion
        }

        /// <summary>
        /// Returns the grid that holds the first placeholder found in the view, or null.
        /// </summary>
        public Grid GetGridParent()
        {
            var emptyPlaceHolder = _uiFormView.FindVisualChildren<Placeholder>().FirstOrDefault();
            return emptyPlaceHolder?.Parent as Grid;
        }
        /// <summary>
        /// Works only for elements placed in a Grid. The border is detached from its previous grid
        /// and given the same cell and spans; an element at row 2, column 1 with column span 2 gets
        /// a border at row 2, column 1 spanning 2 columns.
        /// </summary>
        public void SetBorder(FrameworkElement element)
        {
            
            if (element.Parent is not Grid grid)
                return;

            (Border.Parent as Grid)?.Children.Remove(Border);
            var col = Grid.GetColumn(element);
            var row = Grid.GetRow(element);
            var colSpan = Grid.GetColumnSpan(element);
            var rowSpan = Grid.GetRowSpan(element);
            #region existing brder
            if (grid.Children.Contains(Border))
                grid.Children.Remove(Border);            
            #endregion
            Border.Visibility = Visibility.Visible;           
            grid.Children.Add(Border);
            Grid.SetColumn(Border, col);
            Grid.SetRow(Border, row);
            Grid.SetColumnSpan(Border, colSpan);
            Grid.SetRowSpan(Border, rowSpan);
        }
        /// <summary>
        /// The point must be relative to ViewContent. It hit-tests there and walks up to the
        /// nearest ancestor of type T, returning null when nothing is hit.
        /// </summary>
        private T FindParentObject<T>(Point gridLocation) where T : FrameworkElement
        {
            if (VisualTreeHelper.HitTest(ViewContent, gridLocation)?.VisualHit is FrameworkElement clickedObject)            
                return LayoutHelper.FindParentObject<T>(clickedObject);            
            return null;
        }

        /// <summary>
        /// Highlights a tab only when a TextBlock or Border inside a tab item was clicked. The grid
        /// used is the second Grid on the path from the root to the clicked element. The border
        /// keeps the row and column attached values from its last SetBorder call.
        /// </summary>
        private void SetPanelBorder(Point gridLocation)
        {
            #region border
            if (!(VisualTreeHelper.HitTest(ViewContent, gridLocation).VisualHit is FrameworkElement clickedObject))
                return;
            //check if tab item
            if (LayoutHelper.FindParentObject<DXTabItem>(clickedObject) == null)          
                return;    
            //check if label or border
            if (!(clickedObject is TextBlock || clickedObject is Border))
                return;    
            //take controltemplate's grid control
            var grid = LayoutHelper.GetRootPath(LayoutHelper.GetRoot(clickedObject), clickedObject).OfType<Grid>().Skip(1).FirstOrDefault();
            (Border.Parent as Grid)?.Children.Remove(Border);
            Border.Visibility = Visibility.Visible;
            if (grid == null)
                return;           
            grid.Children.Add(Border);
            #endregion
        }


        /// <summary>
        /// Returns the first placeholder whose bounds contain the point; p must use the same
        /// coordinates as the placeholder positions.
        /// </summary>
        private Placeholder GetEmptyElementByPiont(Point p)
        {
            return _uiFormView.FindVisualChildren<Placeholder>().FirstOrDefault(element => IsElementUnderPoint(element, p));
        }
        private UiUserControl GetUiUserControlByPiont(Point p)
        {
            // Script controls are skipped, so a point over one counts as free.
            return _uiFormView.FindVisualChildren<UiUserControl>().Where(uc => !(uc is UiScriptControl)).FirstOrDefault(element => IsElementUnderPoint(element, p));
        }

        /// <summary>
        /// Edges are inclusive: an element at (10, 20) sized 100 by 30 contains (110, 50) but not
        /// (111, 50).
        /// </summary>
        private static bool IsElementUnderPoint<T>(T element, Point p) where T : FrameworkElement
        {
            var posit = element.GetPosition();
            return posit.X <= p.X && posit.X + element.ActualWidth >= p.X && posit.Y <= p.Y &&
                   posit.Y + element.ActualHeight >= p.Y;
        }

        private void ViewContentMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SelectElement(e);
        }

        /// <summary>
        /// Ends any drag and refreshes the source text when the serialized container differs. A
        /// click on a tab header wins. Otherwise the control under the point is selected; for the
        /// form or a tab item, an empty placeholder under the click is preferred, else the form's
        /// own properties are shown. The result tells the context menu what was hit.
        /// </summary>
        private SelectedElement SelectElement(MouseButtonEventArgs e)
        {
            _dragStart = false;
            _tabDragStarted = false;
            FocusedPlaceholder = null;
            OnHasChanged();
            // Serializing on every click keeps the code view in step with edits made in the
            // designer.
            var template = Encoding.UTF8.GetString(TemplateProvider.SerializeContainer(FormContainer));
            if (!string.IsNullOrEmpty(template) && template != txtSourceCode.Text)
                txtSourceCode.Text = template;
            var gridLocation = e.GetPosition(ViewContent);
            if (TrySelectPanel(gridLocation, out SelectedElement selectedElement))
                return selectedElement;
            UpdateFocusedPlaceholder(e);
            if (StoredElement != null)
            {
                var emptyPlaceholder = _uiFormView.FindVisualChildren<Placeholder>().FirstOrDefault();
                if (emptyPlaceholder == null)
                    return SelectedElement.None;
                var ph = emptyPlaceholder.Parent as FrameworkElement;
                var p = e.GetPosition(ph);
                // Unlike UpdateFocusedPlaceholder, this path requires the placeholder's parent to
                // be a Grid and ends the selection otherwise.
                if (!(emptyPlaceholder.Parent is Grid))
                    return SelectedElement.None;
                FocusedPlaceholder = GetEmptyElementByPiont(p);                
            }

            FocusedElement = this.FindParentObject<UiUserControl>(gridLocation);


            #region SetBorder and properies
            if (FocusedElement == null)
                return SelectedElement.None;
            // Ordinary controls get a border, their properties and any data grid extras; the form
            // view and tab items act as containers instead.
            if (!(FocusedElement is UiFormView || FocusedElement is UiTabItemControl))
            {
                SetExtendedProperties();
                SetBorder(FocusedElement);
                SetProperties(FocusedElement);
                Cursor = Cursors.Arrow;
                return SelectedElement.UiObject;
            }

            if (FocusedPlaceholder != null)
            {
                SetBorder(FocusedPlaceholder);
                Cursor = Cursors.Arrow;
                return SelectedElement.EmptyElement;
            }
            SetBorder(FocusedElement);
            // SetFormProperties fills the grid only for a UiFormView, so a clicked tab item
            // control just gets the border.
            SetFormProperties(FocusedElement);         
            Cursor = Cursors.Arrow;
            return SelectedElement.UiForm;
            #endregion
        }

        /// <summary>
        /// Records the empty placeholder under the mouse, or null, using the first placeholder's
        /// parent for coordinates.
        /// </summary>
        private void UpdateFocusedPlaceholder(MouseEventArgs e)
        {
            var emptyPlaceholder = _uiFormView.FindVisualChildren<Placeholder>().FirstOrDefault();
            if (emptyPlaceholder == null)
                return;
            var ph = emptyPlaceholder.Parent as FrameworkElement;
            var p = e.GetPosition(ph);
            FocusedPlaceholder = GetEmptyElementByPiont(p);
        }

        /// <summary>
        /// Returns true for every tab header hit, including the "+" tab, so the caller stops there.
        /// For the "+" tab the result is None, since its own handler adds the tab.
        /// </summary>
        private bool TrySelectPanel(Point gridLocation, out SelectedElement selectedElement)
        {
            #region SetBorder and properies for panel
            var item = this.FindParentObject<DXTabItem>(gridLocation);
            if (item != null)
            {
                if (item.Tag is bool b && !b)
                {
                    selectedElement = SelectedElement.None;
                    return true;
                }

                SetPanelProperties(item);
                SetPanelBorder(gridLocation);
                TabControl.SelectedIndex = TabControl.Items.IndexOf(item);
                Cursor = Cursors.Arrow;
                selectedElement = SelectedElement.UiPanel;
                return true;
            }
            #endregion
            selectedElement = SelectedElement.None;
            return false;
        }

        /// <summary>
        /// The extra editor panel is cleared on each call and refilled only for data grid controls.
        /// </summary>
        private void SetExtendedProperties()
        {
            DesignPreviewProperties.spExProperties.Children.Clear();
            if (!(FocusedElement is UiDataGridControlBase dataGrid))
                return;
            var control = new GridExtendedProperties(dataGrid, this);
            
            DesignPreviewProperties.spExProperties.Children.Add(control);
        }
        

        /// <summary>
        /// Lists only XmlAttribute-marked properties of the form's container or the control's
        /// template. Context is shown only for object, reference, multi-object and image controls.
        /// Fixed sets of properties are hidden for action controls and UitControl. Each
        /// PropertyItem gets ReloadTemplate to re-render after an edit.
        /// </summary>
        public void SetProperties(UiUserControl userControl, string filter=null)
        {
            var fv = userControl as UiFormView;
            var sourceElement = fv != null ? fv.UiContainer : userControl.ControlTemplate;
            var propItems = new List<IPropertyItem>();
            foreach (
                var propertyInfo in
                    GetProperties(filter, sourceElement)
                        .Where(p => p.GetCustomAttributes(typeof(System.Xml.Serialization.XmlAttributeAttribute), true).Any())
                        .Where(p => p.Name != "Context" || userControl is UiObjectControl ||
                                                                            userControl is UiReferenceControl ||
                                                                            userControl is UiMultiObjectControl ||
                                                                            userControl is UiImageControl))
            {
                if (userControl is UiActionControl &&
                    (propertyInfo.Name == "ActionType" ||
                     propertyInfo.Name == "Expression" ||
                     propertyInfo.Name == "GetAllLines" ||
                     propertyInfo.Name == "Icon" ||
                     propertyInfo.Name == "IsNotGlobal" ||
                     propertyInfo.Name == "Place" ||
                     propertyInfo.Name == "RefreshMode" ||
                     propertyInfo.Name == "ScriptName" ||
                     propertyInfo.Name == "SoftRefresh" ||
                     propertyInfo.Name == "Namespace" ||
                     propertyInfo.Name == "UiCustomControlRef" ||
                     propertyInfo.Name == "UiDataGridRef" ||
                     propertyInfo.Name == "UiPivotGridRef" ||
                     propertyInfo.Name == "UseContext"))
                    continue;

                if (userControl is UitControl && (propertyInfo.Name == "Binding" ||
                                                  propertyInfo.Name == "Expression" ||
                                                  propertyInfo.Name == "FontColor" ||
                                                  propertyInfo.Name == "FontSize" ||
                                                  propertyInfo.Name == "Hint"))
                    continue;

                propItems.Add(new PropertyItem(sourceElement, userControl, propertyInfo, ObjInstance,
                    ReloadTemplate));
            }
            // Refreshes the control list before the property grid is filled.
            DesignPreviewProperties.SetAvaliableControls();
            SetPropertyGridItemSource(propItems);
        }

        /// <summary>
        /// The value column's cell template is removed while the source is swapped and then
        /// restored, all inside one data update, and the layout is refreshed at the end.
        /// </summary>
        internal void SetPropertyGridItemSource(IEnumerable<IPropertyItem> propList)
        {
            var gr = DesignPreviewProperties.gcProperties;
            gr.BeginDataUpdate();
            gr.ItemsSource = null;
            var oldCellTemplate =  DesignPreviewProperties.gclValue.CellTemplate;
            DesignPreviewProperties.gclValue.CellTemplate = null;
            gr.ItemsSource = propList;
            DesignPreviewProperties.gclValue.CellTemplate = oldCellTemplate;
            gr.EndDataUpdate();
            gr.UpdateLayout();
        }

        /// <summary>
        /// Public instance properties, filtered case-insensitively by substring and sorted by name;
        /// the filter "font" keeps FontColor and FontSize.
        /// </summary>
        private static IEnumerable<PropertyInfo> GetProperties(string filter, object source)
        {
            IEnumerable<PropertyInfo> props = source.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            if (!string.IsNullOrEmpty(filter))
                props = props.Where(p => p.Name.Contains(filter, StringComparison.InvariantCultureIgnoreCase));
            return props.OrderBy(p=>p.Name);
        }

        /// <summary>
        /// Does nothing unless the element is the form view itself.
        /// </summary>
        private void SetFormProperties(FrameworkElement element, string filter = null)
        {
            if (!(element is UiFormView fv))
                return;
            var formContainer = fv.UiContainer;
            FillProperties(filter, formContainer, fv);
        }


        /// <summary>
        /// Real tabs carry their UiTabItemControl in Tag. The "+" tab's bool Tag would fail the
        /// cast, but TrySelectPanel returns before calling this for it.
        /// </summary>
        private void SetPanelProperties(FrameworkElement element, string filter = null)
        {
            if (!(element is DXTabItem item))
                return;
            var uiTab = (UiTabItemControl)item.Tag;
            var panelContainer = uiTab.ControlTemplate;
            FillProperties(filter, panelContainer, uiTab);

        }

        /// <summary>
        /// ContainerType is never offered. The current-control combo is disabled and emptied
        /// because a form or panel is not one of the listed controls.
        /// </summary>
        private void FillProperties(string filter, UiElement source, UiUserControl control)
        {
            var props = GetProperties(filter, source)
                .Where(p => p.Name != "ContainerType" &&
                            p.IsDefined(typeof(System.Xml.Serialization.XmlAttributeAttribute)))
                .Select(p => new PropertyItem(source, control, p, ObjInstance,
                    ReloadTemplate)).ToList();
            DesignPreviewProperties.cbxCurrentControl.IsEnabled = false;
            DesignPreviewProperties.ClearCbxCurrentContolItemsSource();
            SetPropertyGridItemSource(props);
        }

        #endregion

        /// <summary>
        /// Pressing a real tab header arms a tab drag and stops. Otherwise the control under the
        /// cursor becomes the drag element and is moved to the end of its grid's children, so it
        /// draws above its siblings. The form view and tab item controls are not dragged.
        /// </summary>
        private void ViewContentPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var p = e.GetPosition(ViewContent);
            if (!_tabDragStarted)
            {
                var tabItem = FindParentObject<DXTabItem>(p);
                if (tabItem?.Tag is bool b && !b)
                    return;
                if (tabItem != null)
                {
                    _currentDxPanel = tabItem;
                    _tabDragStarted = true;
                    return;
                }
            }

            DroppedElement = this.FindParentObject<UiUserControl>(p);
            if (DroppedElement != null)
            {
                if (DroppedElement is UiFormView || DroppedElement is UiTabItemControl)
                    return;
                if (DroppedElement.Parent is Grid gr)
                {
                    gr.Children.Remove(DroppedElement);
                    gr.Children.Insert(gr.Children.Count, DroppedElement);
                }
            }
            if (DroppedElement is UiFormView)
                DroppedElement = null;
            // Set even when no control was hit, so mouse-move then shows the "no" cursor.
            _dragStart = true;
        }
        /// <summary>
        /// Toggles between the designer surface and the editable source text.
        /// </summary>
        private void BtnSwitchCodeItemClick(object sender, ItemClickEventArgs e)
        {
            switch (btnSwitchCode.IsChecked)
            {
                case true:
                    ShowContainerCode();
                    break;
                case false:
                    HideTemplateCode();
                    break;
            }
        }

        /// <summary>
        /// Serializes the container, selects the focused control's line, and disables every toolbar
        /// button except the switch so the two views cannot diverge.
        /// </summary>
        public void ShowContainerCode()
        { 
            txtSourceCode.Text = Encoding.UTF8.GetString(TemplateProvider.SerializeContainer(FormContainer));
            if (FocusedElement?.ControlTemplate!=null)
                HighlightFocusedElementCode(FocusedElement);
            txtSourceCode.Visibility = Visibility.Visible;
            designContent.Visibility = Visibility.Hidden;
            ChangeEnable(mainBar,false);
            ChangeEnable(instantBar,false);
        }

        /// <summary>
        /// Re-enables the toolbars and applies the edited text; on a parse failure the text view is
        /// shown again.
        /// </summary>
        public Result HideTemplateCode()
        {
            txtSourceCode.Visibility = Visibility.Hidden;
            designContent.Visibility = Visibility.Visible;
            ChangeEnable(mainBar, true);
            ChangeEnable(instantBar, true);
            return CreateContainerFromSource();
        }

        /// <summary>
        /// Only button links are changed, and the switch button is excluded by name so it stays
        /// usable.
        /// </summary>
        private void ChangeEnable(BarItemLinkHolderBase bar, bool isEnabled)
        {
            bar.ItemLinks.OfType<BarButtonItemLink>().Where(il => ((BarItemLinkBase)il).Item.Name != btnSwitchCode.Name).ToList()
                .ForEach(il => ((BarItemLinkBase)il).Item.IsEnabled = isEnabled);
        }

        /// <summary>
        /// Applying is not a dry run: on success FormContainer is replaced and the view reloaded.
        /// </summary>
        public Result ValidateTemplate()
        {
            return CreateContainerFromSource();
        }

        /// <summary>
        /// Finds the first ordinal occurrence of the control's name anywhere in the text and
        /// selects that whole line.
        /// </summary>
        private void HighlightFocusedElementCode(UiUserControl focusedElement)
        {        
            var elIndex = txtSourceCode.Text.IndexOf(focusedElement.ControlTemplate.Name, StringComparison.Ordinal);
            if (elIndex == -1)
                return;
            var docLine = txtSourceCode.Document.GetLineByOffset(elIndex);
            txtSourceCode.ScrollToLine(docLine.LineNumber);
            txtSourceCode.SelectionStart = docLine.Offset;
            txtSourceCode.SelectionLength = docLine.Length;
        }

        /// <summary>
        /// Parses the text under the current object name, so FormContainer must be set. On success
        /// the container is replaced and the view reloaded with the same control focused. On
        /// failure the text stays visible and the error result is logged without a message box and
        /// returned.
        /// </summary>
        private Result CreateContainerFromSource()
        {            
            var container = TemplateProvider.DeserializeContainer(Encoding.UTF8.GetBytes(txtSourceCode.Text),FormContainer.ObjectName);
            if (container.LoadResult.Succeed)
            {
                FormContainer = container;
                ReloadTemplate(FocusedElement?.ControlTemplate?.Name);
                return new Result();
            }
            txtSourceCode.Visibility = Visibility.Visible;
            designContent.Visibility = Visibility.Hidden;
            var res = container.LoadResult;
            Log.Add(res,false,showMessage:false);
            return res;
        }
        #region Implementations of IPropertyDropalbeControl

        /// <summary>
        /// Maps straight onto the control's AllowDrop.
        /// </summary>
        public bool AllowFieldDrop
        {
            set => AllowDrop = value;
        }


        public Type ItemType
        {
            get => ObjType;
            set => ObjType = value;
        }

        /// <summary>
        /// The designer has no backing table, so callers always get null.
        /// </summary>
        public DataTable SourceDataTable => null;

        public UiForm Owner { get; set; }

        /// <summary>
        /// Field-chooser drops take the same path as drops on the form view.
        /// </summary>
        public void OnFieldChooserDrop(DragEventArgs e)
        {
            DropElement(e);
        }

        public bool CanDrop(DragEventArgs e)
        {
            return CanDropElement(e);
        }

        public Point GetPosition(DragEventArgs e)
        {
            return e.GetPosition(this);
        }

        /// <summary>
        /// System items cannot be dragged. The selected field becomes a DesignerUiControl bound to
        /// ObjInstance, which DropElement later reads back from the drag data.
        /// </summary>
        public void FieldChooserDoDragDrop(TreeView tvObjTree)
        {
            if (!(tvObjTree.SelectedItem is TreeViewItemEx selectedItemEx) || selectedItemEx.IsSystem)
                return;
            var fieldTemplate = new DesignerUiControl(selectedItemEx);
            fieldTemplate.CreateInstance(ObjInstance);
            DragDropHelper.DoDragDrop(tvObjTree, fieldTemplate, DragDropEffects.Move);
        }

        /// <summary>
        /// Keeps the text up to the first newline and appends the control name, so "Drag\nOld" with
        /// "Field1" becomes "Drag\nField1". A newline at index 0 keeps the whole text.
        /// </summary>
        public string GetDragInfoText(string currentText, DragEventArgs e)
        {
            var dsCtrl = e.Data.GetData(typeof(DesignerUiControl)) as DesignerUiControl;
            if (dsCtrl == null)
                return currentText;
            var index = currentText.IndexOf('\n');
            return (index > 0 ? currentText.Remove(index) : currentText) + "\n" + dsCtrl.Name;
        }
        public void UnsubscribeDropEvents()
        {
            _uiFormView.Drop -= UiFormViewDrop;
            _uiFormView.DragOver -= UiFormViewDragOver;
            _uiFormView.DragEnter -= UiFormView_DragEnter;
            _uiFormView.DragLeave -= _uiFormView_DragLeave;
        }

        /// <summary>
        /// Also enables dropping on the view, which a new UiFormView needs after each reload.
        /// </summary>
        public void SubscribeDropEvents()
        {
            _uiFormView.AllowDrop = true;
            _uiFormView.Drop += UiFormViewDrop;
            _uiFormView.DragOver += UiFormViewDragOver;
            _uiFormView.DragEnter += UiFormView_DragEnter;
            _uiFormView.DragLeave += _uiFormView_DragLeave;
        }
        /// <summary>
        /// Only system nodes are rejected.
        /// </summary>
        public Result CanAdd( TreeViewItemEx selNode)
        {
            var res = new Result();
            if (selNode.IsSystem)
                res.AddError("Pozycja 'Systemowe' nie może być użyta jako pole");
            return res;
        }
        /// <summary>
        /// Always succeeds without changing anything; fields are added by drag and drop instead.
        /// </summary>
        public Result AddField(TreeViewItemEx selNode)
        {
            return new Result();
        }

        #endregion

        private void BsettingsPanel_OnItemClick(object sender, ItemClickEventArgs e)
        {
        }

        /// <summary>
        /// Checking shows the properties panel in its own window; unchecking closes the window
        /// hosting it.
        /// </summary>
        private void BsettingsPanel_OnCheckedChanged(object sender, ItemClickEventArgs e)
        {
            if ((bool?) ((BarCheckItem) sender).IsChecked == true)
            {
                UiViewUserControl.ShowSettingsWindow(DesignPreviewProperties, "Kontrolki projektanta");
            }
            else
            {
                (DesignPreviewProperties.Parent as Window)?.Close();
            }
        }

        /// <summary>
        /// Only raises TemplateSaved; persisting is left to the event's handlers.
        /// </summary>
        private void BtnSaveOnItemClick(object sender, ItemClickEventArgs e)
        {
            OnTemplateSaved();
        }

        private void BtnSaveAndExitOnItemClick(object sender, ItemClickEventArgs e)
        {
            SaveTemplate(false);
        }

        private void BtnSaveAsAndExitOnItemClick(object sender, ItemClickEventArgs e)
        {
            SaveTemplate(true);
        }

        private void BtnCancelOnOnItemClick(object sender, ItemClickEventArgs e)
        {
            DesignCanceled?.Invoke(this);
        }

        private void BtnChangeUserRoleItemClick(object sender, ItemClickEventArgs e)
        {
            ChangeUserRole();
        }

        /// <summary>
        /// Asks for confirmation first. While the code view is open, this call only applies the
        /// text, or logs the error and keeps the toggle checked, and then returns without saving.
        /// </summary>
        public void SaveTemplate(bool chooseUsers)
        {
            if (UiMessageBox.Show("Czy na pewno chcesz zapisać zmiany i opuścić tryb projektanta?", "Pytanie",
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Question) != MessageBoxResult.OK)
                return;


            if (btnSwitchCode is BarCheckItem btn && btn.IsChecked == true)
            {
                var hideResult = HideTemplateCode();
                if (hideResult.Succeed)
                    return;
                btn.IsChecked = true;
                Log.Add(hideResult, false, showMessage: false);
                return;
            }
            // With a logged-in user the owner-based save is used; otherwise the default view is
            // written regardless of UserOrRole.
            if (Session.LoggedUser != null)
            {
                if (chooseUsers)
                    SaveWithChoose();
                else
                    SaveTemplate();
            }
            else
            {
                SaveDefaultView();
            }

            OnTemplateSaved();
        }

        private void OnTemplateSaved()
        {
            TemplateSaved?.Invoke(this);       
        }

        /// <summary>
        /// Closes the properties panel only when it is hosted in a UiBaseWindow, storing that
        /// window's state first.
        /// </summary>
        public void Dispose()
        {
            if (!(DesignPreviewProperties?.Parent is UiBaseWindow win))
                return;
            win.State.Store();
            win.Close();
        }

        /// <summary>
        /// Prefers the logged-in user's own view, then the first role with an existing view in
        /// descending priority; with roles of priority 10 and 5 that both have views, the 10 wins.
        /// If none exists, UserOrRole is left unchanged.
        /// </summary>
        public void SetUserRole(string templateName, UiContainer container)
        {
            var viewName = container.Name;
            var item = new DesignerUserRoleItem(Session.LoggedUser, null, templateName, viewName);
            if (item.ViewExists)
            {
                UserOrRole = item;
                return;
            }
            foreach (var role in Session.LoggedUser.UserRoles.OrderByDescending(ur => ur.Priority))
            {
                var itemRole = new DesignerUserRoleItem(null, role.Role, templateName, viewName);
                if (itemRole.ViewExists)
                {
                    UserOrRole = itemRole;
                    return;
                }
            }
        }
    }
}
