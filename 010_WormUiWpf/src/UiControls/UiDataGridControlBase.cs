/*
 * Hosts a data grid inside a docking layout with a toolbar, builds its columns, summaries,
 * conditional formats and cell editors from a UiDataGrid template, and writes the user's layout
 * back into that template when the view is saved. CreateContent builds the grid and its docking
 * host. Columns are loaded once, the first time the control becomes visible, through
 * DataGridVisibleChanged, LoadColumns, CreateColumns and CreateGridControlColumn; that pass also
 * reopens the preview, feature and attachment panels recorded in the template. Toolbar buttons and
 * keys route to add, open, choose, delete and reload operations gated by the container's
 * permissions and the template's Allow flags. Table adapter notifications patch the bound IDbSet
 * on the dispatcher or flag the view as stale. SetUiTemplateProperties and SaveTemplate reverse
 * the load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DevExpress.Data;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Data.Summary;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.ConditionalFormatting;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.ExpressionEditor;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.LookUp;
using DevExpress.Xpf.Layout.Core;
using DevExpress.Xpf.Printing;
using Worm.Attachments;
using Worm.Core;
using Worm.Features;
using Worm.Settings;
using Worm.Ui.Core;
using DockType = DevExpress.Xpf.Layout.Core.DockType;
using Worm.Ui.Core.Events;
using Worm.Ui.Wpf.Attachments;
using Worm.Ui.Wpf.Controls;
using Worm.Ui.Wpf.Features;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.Helpers;
using Worm.Ui.Wpf.Reports;
using Worm.Ui.Wpf.Views;
using DataViewBase = DevExpress.Xpf.Grid.DataViewBase;
using FeatureDefinition = Worm.Ui.Core.FeatureDefinition;
using GridControl = DevExpress.Xpf.Grid.GridControl;
using UiView = Worm.Ui.Wpf.Views.UiView;

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>
    /// Abstract base for the concrete grid controls. Subclasses supply the view (CreateGridView),
    /// the focused column, the selected row handles, the auto-filter row switch, the new item row
    /// position, and the summary and new-row setup. Everything here works on the DataGrid field,
    /// which exists only after CreateContent.
    /// </summary>
    public abstract class UiDataGridControlBase : UiGridControl, IDataGrid, IPropertyDropalbeControl, IUnboundFildControl
    {
        /// <summary>
        /// The grid's special handle for the auto-filter row. SetCellValue compares the focused
        /// handle with it, so that a chosen value is written into the column's AutoFilterValue
        /// instead of into a data object.
        /// </summary>
        private static readonly int FilterRowHandle = DevExpress.Xpf.Grid.DataControlBase.AutoFilterRowHandle;

        /// <summary>
        /// When false, ReloadData only calls Refresh and never reloads the IDbSet. SetReloadAction
        /// sets it.
        /// </summary>
        private bool _allowReloadData = true;
        /// <summary>
        /// Hides the base member with the concrete grid. It is assigned in CreateContent, so any
        /// member that touches it needs CreateContent to have run first.
        /// </summary>
        protected internal new DevExpress.Xpf.Grid.GridControl DataGrid;
        /// <summary>
        /// Stays true until DataGridVisibleChanged has loaded the columns on the first visible
        /// transition.
        /// </summary>
        protected bool _firstLoad = true;
        /// <summary>
        /// Set for the duration of ReloadData. ReloadPreview returns early while it is set.
        /// </summary>
        private bool _isReloading;
        /// <summary>
        /// _previewForm and _previewPanel are non-null together only while the preview is shown.
        /// ShowPreviewForm chooses between building and tearing down by checking _previewPanel for
        /// null.
        /// </summary>
        private UiDockForm _previewForm;
        private LayoutPanel _previewPanel;
        public LayoutPanel _featurePanel;
        /// <summary>
        /// Built on the first ShowAttachmentForm call and reused afterwards. Closing only undocks
        /// it and never clears the field.
        /// </summary>
        private LayoutPanel _attachmentPanel;
        private BarCheckItem _featButton;
        private GridColumn _tmpColumn;

        /// <summary>
        /// Static, so it is shared by all grid instances. In this code it is only compared and
        /// cleared in Dispose, when it still points to this grid's view.
        /// </summary>
        private static DataViewBase _lastFocusedView;
        protected internal GridColumnChooserControl TableSettings;
        public AttachmentTab AttachmentTabControl;
        public FeaturesTreeControl FeatTreeControl;
        public DockLayoutManager _dockingLayout;
        /// <summary>
        /// Guards OnLoaded so the table adapter subscription happens once.
        /// UnSubscribeObjectChangedEvents resets it, so a later Loaded event can subscribe again.
        /// </summary>
        private bool _eventsSubscribes;
        private bool _isDisposed;

        /// <summary>
        /// Resolved lazily on the first LoadChooserCustomItemsSource call that finds a script, then
        /// cached for the control's lifetime.
        /// </summary>
        private UiScript _chooserItemsScript;
        /// <summary>
        /// Created on the first OpenItem call that uses the template's DoubleClickAction and reused
        /// for later calls, so its data context is fixed at that moment.
        /// </summary>
        private UiActionControl _doubleClickAction;

        protected UiDataGridControlBase()
        {
        }

        protected abstract Func<string, ExpressionEvaluator> CreateEvaluator { get; }
        protected abstract Func<RowHandle, object> GetEvaluatorContext { get; }

        protected UiDataGridControlBase(UiDataGrid tmpl, object dataContext, bool isPreview, UiView uiView) : base(tmpl,
            dataContext, isPreview, uiView)
        {
        }

        private BarCheckItem _attachmentButton;

        /// <summary>
        /// Set when the user cancels a sort through the progress window. The next ItemsSource
        /// assignment clears sorting and resets it, and NoDataText switches its message while it is
        /// true.
        /// </summary>
        private bool _sortCanceled;


        public abstract GridColumnEx FocusedColumn { get; }

        protected abstract NewItemRowPosition NewItemRowPosition { set; }

        /// <summary>
        /// Every assignment, true or false, pushes a status message to the window host. Setting it
        /// to false in ReloadData therefore also reports that the data has been refreshed.
        /// </summary>
        private bool DataRefreshNeeded
        {
            get => _dataRefreshNeeded;
            set
            {
                _dataRefreshNeeded = value;
                WindowHost.SetStatus(_dataRefreshNeeded
                    ? "Dane zostały zmienione. Odśwież widok"
                    : "Dane zostały odświeżone");
            }
        }

        /// <summary>
        /// Maps the generic control value onto ItemsSource. A non-null value that is not
        /// IEnumerable makes the setter's cast throw InvalidCastException.
        /// </summary>
        public override object Value
        {
            get => ItemsSource;
            set => ItemsSource = (IEnumerable) value;
        }

        /// <summary>
        /// Implemented by subclasses against their concrete view type.
        /// </summary>
        public abstract bool ShowAutoFilterRow { get; set; }

        private GridMenuCustomization _gridMenuCustomization;
        private bool _dataRefreshNeeded;

        /// <summary>
        /// Created lazily, because the menu customization needs this control and is first used in
        /// CreateContent and CreateGridControl.
        /// </summary>
        private GridMenuCustomization GridMenuCustomization =>
            _gridMenuCustomization ?? (_gridMenuCustomization = new GridMenuCustomization(this));

        /// <summary>
        /// True when there is no item type, no table adapter for it, or a read-only adapter.
        /// CreateEditButtons hides the add and remove buttons in all three cases.
        /// </summary>
        internal bool IsAdapterReadOnly => ItemType == null || Factory.GetTableAdapter(ItemType) == null ||
                                           Factory.GetTableAdapter(ItemType).IsReadOnly;

        /// <summary>
        /// The order matters. The grid must exist before SetupNewItemRow and the empty-area menu
        /// use it. It is assigned as UiBarManager.Child before CreateContentControl, which takes
        /// that child and moves it into the docking layout. Event hookups and static state sit
        /// between BeginDataUpdate and EndDataUpdate so the grid handles them as one batch.
        /// Property-change tracking and row conditional formats are added last, once GridView
        /// exists.
        /// </summary>
        public override void CreateContent()
        {
            DataGrid = CreateGridControl(DataContext);
            SetupNewItemRow();
            GridMenuCustomization.CreateEmptyAreaMenu();
            DataGrid.BeginDataUpdate();
            // A bar manager supplied by the caller or a subclass is kept. Otherwise a new one is
            // created here.
            if (UiBarManager == null)
                UiBarManager = new UiBarManager {Name = "ControlBarManager"};
            UiBarManager.Child = DataGrid;
            // Column loading waits for the first time the control becomes visible, not for
            // construction. See DataGridVisibleChanged.
            IsVisibleChanged += DataGridVisibleChanged;
            Loaded += OnLoaded;
            Content = CreateContentControl();
            DataGrid.GotFocus += DataGridGotFocus;
            DataGrid.CurrentItemChanged += GridViewOnFocusedRowChanged;
            DataGrid.SelectionChanged += DataGridOnSelectionChanged;
            GridView.PreviewMouseRightButtonDown += GridViewOnPreviewMouseRightButtonDown;
            // This static reference is also reset on mouse-driven focus in DataGridGotFocus, so it
            // points at the most recently created or clicked grid.
            UniCustomOperatorBase.GridControl = GridControl;
            DataGrid.EndDataUpdate();
            AddPropertyChangeEvents();
            AddRowCondtionalFormatting();
        }

        /// <summary>
        /// One-shot handler attached by LoadColumns. It ends the long-operation window after the
        /// next layout pass and then detaches itself, so it runs once per LoadColumns call.
        /// </summary>
        private void OnGridViewOnLayoutUpdated(object sender, EventArgs e)
        {
            WaitWindow.EndLongOperation();
            GridView.LayoutUpdated -= OnGridViewOnLayoutUpdated;
        }

        /// <summary>
        /// A right click on a grid that has no columns and no rows (or no source at all) opens the
        /// column settings window, since there is nothing else to click on. Any column, or any row,
        /// suppresses it.
        /// </summary>
        private void GridViewOnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!Columns.Any() && (ItemsSource?.IsEmpty() ?? true))
                ShowSettingsWindow(TableSettings, "Właściwości " + GridCaption);
        }

        protected UiDataGrid UiDataGridTemplate => ControlTemplate as UiDataGrid;

        public GridControl GridControl => DataGrid;

        public int VisibleRowCount => DataGrid.VisibleRowCount;

        public UiDataGrid UiGridTemplate
        {
            get => (UiDataGrid) ControlTemplate;
            set => ControlTemplate = value;
        }

        public GridSummaryItemCollection TotalSummary => DataGrid.TotalSummary;

        public bool IsFeatureable => typeof(IFeaturable).IsAssignableFrom(ItemType);

        public bool IsAttachable => typeof(IAttachable).IsAssignableFrom(ItemType);

        public virtual DataTable SourceDataTable { get; set; }

        /// <summary>
        /// Assignments go through BeginDataUpdate and EndDataUpdate. After a cancelled sort, the
        /// sort is cleared before the new source is attached so the grid does not start the same
        /// sort again. OnVisibleRowChanged then refreshes NoDataText and VisibleRowCount.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get => DataGrid.ItemsSource as IEnumerable;
            set
            {
                DataGrid.BeginDataUpdate();

                if (_sortCanceled)
                {
                    DataGrid.ClearSorting();
                    _sortCanceled = false;
                    OnVisibleRowChanged();
                }

                DataGrid.ItemsSource = value;
                DataGrid.EndDataUpdate();
            }
        }

        public object FocusedRow => GridControl.CurrentItem;

        public IList SelectedRows => GridControl.SelectedItems;

        public string FilterString
        {
            get => DataGrid.FilterString;
            set => DataGrid.FilterString = value;
        }

        public GridColumnCollection Columns => DataGrid.Columns;

        public DataViewBase GridView => DataGrid.View;

        public virtual bool IsActiveEditor => false;

        /// <summary>
        /// The view can be changed only when the template allows saving and the base class also
        /// allows it.
        /// </summary>
        public override bool CanModifyView => UiDataGridTemplate.AllowSaveTemplate && base.CanModifyView;

        /// <summary>
        /// Looks up the user's preview templates for the item type and returns the one whose Name
        /// equals the grid template's Preview. It is null when ItemType is unknown or no name
        /// matches. Each access calls LoadPreviews again.
        /// </summary>
        private UiContainer PreviewFormContainer
        {
            get
            {
                if (ItemType == null)
                    return null;
                return UserView.LoadPreviews(ItemType)
                    .FirstOrDefault(ct => ct.Name == UiGridTemplate.Preview);
            }
        }

        /// <summary>
        /// Builds a readable filter summary for printing. For example, a Name column filtered to A
        /// and B plus a City column filtered to X gives "Name=A, B, City=X". Unfiltered columns are
        /// skipped.
        /// </summary>
        public string PrintColumnsFiltersText => string.Join(", ",
            Columns.OfType<GridColumnEx>().Where(f => f.IsFiltered).Select(f =>
                f.UiColumn.Text + "=" + string.Join(", ", f.GetColumnFilterValues())));

        /// <summary>
        /// Precedence is: the default view's columns; otherwise, when a data context and
        /// ColumnsBinding exist, the bound member's value; otherwise the template's own Columns.
        /// When the bound member is not an IEnumerable&lt;Column&gt;, the result is null and
        /// LoadColumns creates no columns.
        /// </summary>
        internal IEnumerable<Column> TemplateColumns
        {
            get
            {
                IEnumerable<Column> columns = null;
                if (UiGridTemplate.DefaultView != null)
                    columns = UiGridTemplate.DefaultView.Columns.Cast<Column>();
                else if (DataContext != null && !string.IsNullOrEmpty(UiDataGridTemplate.ColumnsBinding))
                {
                    if (TypeHelper.GetMemberValue(DataContext, UiDataGridTemplate.ColumnsBinding) is
                        IEnumerable<Column> fromBindings)
                        columns = fromBindings;
                }
                else
                    columns = UiGridTemplate.Columns;

                return columns;
            }
        }

        /// <summary>
        /// Adds the toggle only when a preview name is configured and a matching preview container
        /// exists. Its checked state is bound to the template's PreviewState, so clicking the
        /// toggle also updates the template.
        /// </summary>
        protected void CreatePreviewButton()
        {
            if (string.IsNullOrEmpty(UiGridTemplate.Preview)) return;
            if (PreviewFormContainer != null)
                UiBarManager.AddCheckButton("Podgląd", CategoryName, ShowPreviewForm, "previewPanel",
                        "Pokazuje/ukrywa okno podglądu", null, BarItemDisplayMode.Both, "Operacje użytkownika")
                    ?.SetBinding(BarCheckItem.IsCheckedProperty, new Binding("PreviewState") {Source = UiGridTemplate});
        }

        /// <summary>
        /// The checked state is bound to the template's AttachmentState. ShowAttachmentForm decides
        /// between docking and closing from that template value, not from the button.
        /// </summary>
        protected void CreateAttachmentButton()
        {
            _attachmentButton = UiBarManager.AddCheckButton("Załączniki", null, ShowAttachmentForm, "paperclip",
                "Pokazuje/ukrywa okno załączników", null, BarItemDisplayMode.Both, "Operacje użytkownika");
            _attachmentButton?.SetBinding(BarCheckItem.IsCheckedProperty,
                new Binding("AttachmentState") {Source = UiGridTemplate});
        }

        /// <summary>
        /// Same pattern as the attachment toggle, bound to FeatureState, which ShowFeatureForm
        /// reads.
        /// </summary>
        protected void CreateFeatureButton()
        {
            _featButton = UiBarManager.AddCheckButton("Grupowanie wg cech", CategoryName, ShowFeatureForm,
                "mainFeature", "Pokazuje/ukrywa okno grupowania wg cech", null, BarItemDisplayMode.Both,
                "Operacje użytkownika");
            _featButton?.SetBinding(BarCheckItem.IsCheckedProperty,
                new Binding("FeatureState") {Source = UiGridTemplate});
        }

        /// <summary>
        /// Acts as a toggle. When no panel exists, it builds a preview form, moves the form's
        /// content into a new docked LayoutPanel and loads it. Otherwise it closes and removes the
        /// panel and drops both references.
        /// </summary>
        protected void ShowPreviewForm()
        {
            if (_previewPanel == null)
            {
                // The preview needs an object to bind to. It uses the focused row, otherwise the
                // first row of the source, otherwise a new ItemType instance, so an empty grid
                // still shows an empty preview.
                var rowObject = DataGrid.CurrentItem ?? Enumerable.FirstOrDefault(ItemsSource.OfType<object>()) ??
                                Activator.CreateInstance(ItemType);
                _previewForm =
                    (UiDockForm) UiView.CreateFormView(rowObject, true, this, UiGridTemplate.Preview, true);
                if (_previewForm == null) return;
                _previewForm.SetPreviewMode();
                // The content is detached from the form before it is placed in the panel, because
                // a WPF element can have only one logical parent.
                var content = _previewForm.Content;
                _previewForm.Content = null;
                _previewForm.HideSaveButtons();
                _previewPanel = new LayoutPanel
                {
                    Content = content,
                    ShowBorder = false,
                    ShowControlBox = false,
                    AllowClose = false,
                    AllowFloat = false,
                    AllowHide = false
                };
                // The template's dock value is cast by its numeric value to the layout library's
                // DockType.
                var dockType = (DockType)UiGridTemplate.PreviewDock;
                _dockingLayout.DockController.Dock(_previewPanel, _dockingLayout.LayoutRoot, dockType);
                // The stored size becomes a pixel GridLength. It sets the height when docked at
                // the top or bottom, and the width otherwise. PreviewSize 300 docked Right, for
                // example, gives a panel 300 pixels wide.
                var size = new GridLength(UiGridTemplate.PreviewSize);
                if (dockType == DockType.Bottom || dockType == DockType.Top)
                    _previewPanel.ItemHeight = size;
                else
                    _previewPanel.ItemWidth = size;
                _previewForm.ReloadContent(false, false);
            }
            else
            {
                _dockingLayout.DockController.Close(_previewPanel);
                _dockingLayout.DockController.RemoveItem(_previewPanel);
                _previewPanel = null;
                _previewForm = null;
            }
        }

        /// <summary>
        /// Builds the attachment panel once, seeding it with the focused row when that row is
        /// attachable. It then docks or closes the panel according to AttachmentState, which the
        /// toolbar toggle's binding keeps in sync.
        /// </summary>
        private void ShowAttachmentForm()
        {
            if (_attachmentPanel == null)
            {
                if (FocusedRow is IAttachable attachable)
                    AttachmentTabControl.SetGridContent(attachable);
                _attachmentPanel = new UiLayoutPanel
                {
                    Content = AttachmentTabControl,
                    Name = "attachmentPanel",
                    PanelName = HostPanels.Attachment,
                    Caption = "Załączniki",
                    ShowBorder = false,
                    ShowControlBox = false,
                    AllowClose = false,
                    AllowFloat = false,
                    AllowHide = false
                };
            }

            if (UiGridTemplate.AttachmentState)
            {
                // A dock of None falls back to Right, so a template that never stored a dock still
                // opens the panel on the right.
                var dock = (DockType) (UiGridTemplate.AttachmentDock == Core.DockType.None
                    ? Core.DockType.Right
                    : UiGridTemplate.AttachmentDock);
                _dockingLayout.DockController.Dock(_attachmentPanel, _dockingLayout.LayoutRoot, dock);
                var size = new GridLength(UiGridTemplate.AttachemntSize);
                if (dock == DockType.Bottom || dock == DockType.Top)
                    _attachmentPanel.ItemHeight = size;
                else
                    _attachmentPanel.ItemWidth = size;
                // Docking refreshes the tab from the current selection, so it shows the single
                // selected item or the count message.
                SetAttachmentTabSource();
            }
            else
            {
                _dockingLayout.DockController.Close(_attachmentPanel);
                _dockingLayout.DockController.RemoveItem(_attachmentPanel);
            }
        }

        /// <summary>
        /// Same lifecycle as ShowAttachmentForm. The feature tree control is created lazily when
        /// CreatePanelControls has not made one, and the stored dock is used as is, with no
        /// fallback for None.
        /// </summary>
        protected void ShowFeatureForm()
        {
            if (_featurePanel == null)
            {
                _featurePanel = new UiLayoutPanel
                {
                    Content = FeatTreeControl ?? (FeatTreeControl = new FeaturesTreeControl(this)),
                    Name = "featurePanel",
                    PanelName = HostPanels.Feature,
                    Caption = "Grupuj według cech",
                    ShowBorder = false,
                    ShowControlBox = false,
                    AllowClose = false,
                    AllowFloat = false,
                    AllowHide = false
                };
            }

            if (UiGridTemplate.FeatureState)
            {
                var dock = (DockType)UiGridTemplate.FeatureDock;
                _dockingLayout.DockController.Dock(_featurePanel, _dockingLayout.LayoutRoot, dock);
                var size = new GridLength(UiGridTemplate.FeatureSize);
                if (dock == DockType.Bottom || dock == DockType.Top)
                    _featurePanel.ItemHeight = size;
                else
                    _featurePanel.ItemWidth = size;
            }
            else
            {
                _dockingLayout.DockController.Close(_featurePanel);
                _dockingLayout.DockController.RemoveItem(_featurePanel);
            }
        }

        /// <summary>
        /// Only matters while a preview is open. The preview's object switches at once (a fresh
        /// ItemType instance when nothing is focused), and the content reload is scheduled through
        /// DelayedInvoker 200 ms later.
        /// </summary>
        private void GridViewOnFocusedRowChanged(object sender, CurrentItemChangedEventArgs e)
        {
            if (_previewForm == null)
                return;
            _previewForm.UiViewContent.Object = DataGrid.CurrentItem ?? Activator.CreateInstance(ItemType);
            DelayedInvoker.Invoke(ReloadPreview, new TimeSpan(0, 0, 0, 0, 200));
        }

        /// <summary>
        /// The attachment tab follows the selection only while it is visible. Hidden tabs are
        /// updated when ShowAttachmentForm docks them.
        /// </summary>
        private void DataGridOnSelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            if (IsAttachable && AttachmentTabControl != null && AttachmentTabControl.IsVisible)
                SetAttachmentTabSource();
        }

        /// <summary>
        /// Skipped during ReloadData. Otherwise the reload is queued at Input priority rather than
        /// run inline, and it is a no-op if the preview has been closed by the time it runs.
        /// </summary>
        public void ReloadPreview()
        {
            if (_isReloading) return;

            Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
            {
                _previewForm?.ReloadContent(false, false);
            }));
        }

        /// <summary>
        /// Adds the template's row-level rules to the view's FormatConditions in descending
        /// priority order. Priorities 1, 5 and 3, for example, are added as 5, 3, 1. The cast
        /// requires the concrete view to implement ITableView.
        /// </summary>
        private void AddRowCondtionalFormatting()
        {
            foreach (var rule in UiDataGridTemplate.FormattingRules.OrderByDescending(r => r.Priority))
            {
                var conditionalFormattings = ((ITableView) GridView).FormatConditions;
                var formatCondition = new FormatCondition
                {
                    Expression = rule.Expression,
                    Format = new Format
                    {
                        Background = UiControlCore.UiColor(rule.BackgroundColor),
                        Foreground = UiControlCore.UiColor(rule.ForegroundColor)
                    }
                };
                conditionalFormattings.Add(formatCondition);
            }
        }

        /// <summary>
        /// Combines the template-wide column rules with the column's own rules and adds them in
        /// descending priority. Each condition has FieldName set to the column, so it applies to
        /// that column's cells only. With no rules in either list, the method does nothing.
        /// </summary>
        protected internal void AddColumnConditionalFormatting(GridColumnEx gridColumn)
        {
            if (gridColumn.UiDataGridTemplate.ColumnsFormattingRules.Count +
                gridColumn.UiColumn.FormattingRules.Count == 0)
                return;
            foreach (var rule in gridColumn.UiDataGridTemplate.ColumnsFormattingRules
                .Concat(gridColumn.UiColumn.FormattingRules).OrderByDescending(r => r.Priority))
            {
                var conditionalFormattings = ((ITableView) GridView).FormatConditions;
                var formatCondition = new FormatCondition
                {
                    FieldName = gridColumn.FieldName,
                    Expression = GetExpression(rule, gridColumn),
                    Format = new Format
                    {
                        Background = UiControlCore.UiColor(rule.BackgroundColor),
                        Foreground = UiControlCore.UiColor(rule.ForegroundColor)
                    }
                };
                conditionalFormattings.Add(formatCondition);
            }
        }


        /// <summary>
        /// Replaces the placeholder UniGetCurrentColumn() with the column's field name, so one
        /// shared rule can target each column. For example, "UniGetCurrentColumn() &gt; 0" on field
        /// Amount becomes "Amount &gt; 0". A null expression stays null, and a null field name
        /// replaces the placeholder with an empty string.
        /// </summary>
        private static string GetExpression(FormattingRule rule, ColumnBase gridColumn)
        {
            return rule.Expression == null
                ? null
                : string.Copy(rule.Expression).Replace("UniGetCurrentColumn()", gridColumn.FieldName ?? "");
        }

        /// <summary>
        /// Registered by AddPropertyChangeEvents for changes to the filter string, the group panel
        /// and the total summary, so any of them marks the view as modified.
        /// </summary>
        protected void OnGridPropertyChange(object sender, EventArgs e)
        {
            OnViewHasChanged();
        }

        #region IPropertyDropalbeControl

        /// <summary>
        /// Accepts a Column dropped from the field chooser onto the header area. The grid column is
        /// created first, and the template column is added only when creation succeeds, which it
        /// does not when the user has no rights to the property. The new column then takes the
        /// visible index of the header under the drop point.
        /// </summary>
        public void OnFieldChooserDrop(DragEventArgs a)
        {
            var hit = (GridViewHitInfoBase) TreeViewHelper.CalcHitInfo(GridView, a);
            if (!hit.InColumnHeader && !hit.InColumnPanel)
                return;
            var dragObject = a.Data.GetData(typeof(Column));
            if (!(dragObject is Column column))
                return;
            var gridCtrlCol = CreateGridControlColumn(column);
            if (gridCtrlCol == null)
                return;
            UiGridTemplate.Columns.Add(column);
            OnViewHasChanged();
            if (hit.Column != null)
                gridCtrlCol.VisibleIndex = hit.Column.VisibleIndex;
        }

        /// <summary>
        /// A drop is allowed only over the column header or panel, and only for a Column with a
        /// non-empty Name. CreateUiColumn gives collection nodes an empty Name, and
        /// FieldChooserDoDragDrop sends an empty-named Column when creation fails, so both are
        /// refused here.
        /// </summary>
        public bool CanDrop(DragEventArgs e)
        {
            var hit = (GridViewHitInfoBase) TreeViewHelper.CalcHitInfo(GridView, e);
            var column = e.Data.GetData(typeof(Column));
            if (column is Column dragColumn && (hit.InColumnHeader || hit.InColumnPanel))
                return !string.IsNullOrEmpty(dragColumn.Name);
            return false;
        }

        public Point GetPosition(DragEventArgs a) => a.GetPosition(this);

        /// <summary>
        /// Adds a field without drag and drop. When CanAdd reports an error (for example a
        /// duplicate binding), the failed result is returned and nothing is created. As with a
        /// drop, the template column is added only when the grid column could be created.
        /// </summary>
        public Result AddField(TreeViewItemEx selNode)
        {
            var result = new Result();
            var uiColumn = CreateUiColumn(selNode, result);
            if (result.Fail)
                return result;
            SetDefaultMask(selNode, uiColumn);
            if (CreateGridControlColumn(uiColumn) != null)
                UiGridTemplate.Columns.Add(uiColumn);
            return result;
        }

        /// <summary>
        /// Always starts a drag, even when CreateUiColumn fails. In that case the payload is a
        /// Column with an empty Name, which CanDrop refuses. The default mask is applied only on
        /// success.
        /// </summary>
        public void FieldChooserDoDragDrop(TreeView tvObjTree)
        {
            if (!(tvObjTree.SelectedItem is TreeViewItemEx selNode))
                return;
            var result = new Result();
            var uiColumn = CreateUiColumn(selNode, result);
            if (result.Succeed)
                SetDefaultMask(selNode, uiColumn);
            DragDropHelper.DoDragDrop(tvObjTree, uiColumn ?? new Column {Name = ""}, DragDropEffects.Move);
        }

        /// <summary>
        /// Chooses a display mask from the node's type. Floats get "n" plus the configured
        /// precision (precision 2 gives "n2"), integers get "n0", and TimeSpan gets "hh:mm". Other
        /// types keep their mask unchanged.
        /// </summary>
        private static void SetDefaultMask(TreeViewItemEx treeViewItemEx, Column column)
        {
            var t = treeViewItemEx.Type;
            if (UiHelper.IsFloatType(t))
                column.Mask = "n" + WormUiModule.Settings.DefaultFloatPrecision;
            else if (UiHelper.IsIntegerType(t))
                column.Mask = "n0";
            else if (t.Is<TimeSpan>())
                column.Mask = "hh:mm";
        }

        public string GetDragInfoText(string currentText, DragEventArgs dragEventArgs)
        {
            return currentText;
        }

        #endregion IPropertyDropalbeControl

        /// <summary>
        /// Builds a template column from a field chooser node, after CanAdd has passed. Strings
        /// count as fields even though they are IEnumerable; other collections and system nodes do
        /// not, and get an empty Name. The caption is the header text before the first '[', so
        /// "Total [x]" becomes "Total " with its trailing space. New columns start visible, 120
        /// wide and read-only.
        /// </summary>
        private Column CreateUiColumn(TreeViewItemEx selNode, Result result)
        {
            var unique = "col".GetUniqueName();
            var isField = (!typeof(IEnumerable).IsAssignableFrom(selNode.Type) ||
                           typeof(string).IsAssignableFrom(selNode.Type)) && !selNode.IsSystem;

            result.Append(CanAdd(selNode));
            if (result.Fail)
                return null;

            var newUiColumn = new Column
            {
                Name = isField ? unique : "",
                Binding = selNode.Binding,
                Text = TreeViewHelper.GetHeaderText((StackPanel) selNode.Header).Split('[').First(),
                IsHidden = false,
                Width = 120,
                IsReadonly = true
            };
            return newUiColumn;
        }

        /// <summary>
        /// Exact, case-sensitive comparison of the grid columns' FieldName with the binding path.
        /// </summary>
        private bool ColumnExists(string fieldName)
        {
            return Columns.Any(c => c.FieldName == fieldName);
        }

        /// <summary>
        /// Subscribes to table adapter notifications on the first Loaded event. The flag stops
        /// repeated Loaded events from adding duplicate handlers until an unsubscribe resets it.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (_eventsSubscribes) return;
            SubscribeObjectChangedEvents(null, null);
            _eventsSubscribes = true;
        }

        /// <summary>
        /// Does nothing in design mode or when the container has no read permission. A template
        /// Binding path wins over the passed source. The item type is then taken from whatever the
        /// grid ends up bound to, and the panel controls are rebuilt for that type.
        /// </summary>
        protected internal virtual void SetItemSource(object itemsSource)
        {
            if (_isDesignMode || !UiDataGridTemplate.Container.CanRead) return;
            if (string.IsNullOrEmpty(UiGridTemplate.Binding) == false)
                SetBindings();
            else
                DataGrid.ItemsSource = itemsSource;
            // A null source leaves ItemType null, which later disables permission checks, typed
            // columns and notifications.
            ItemType = DataGrid.ItemsSource != null ? UiHelper.GetGenericObjectType(DataGrid.ItemsSource) : null;
            CreatePanelControls();
        }

        /// <summary>
        /// Applies the base bindings and the optional new data context, and refreshes lookup
        /// sources that depend on it. When the template has a Binding path, the ItemsSource binding
        /// is set; a failure there is logged, not thrown.
        /// </summary>
        protected internal override void SetBindings(object dataContext = null)
        {
            base.SetBindings(dataContext);
            if (dataContext != null)
                DataGrid.DataContext = dataContext;

            UpdateLookUpSource();

            if (string.IsNullOrEmpty(UiGridTemplate.Binding)) return;
            try
            {
                DataGrid.SetBinding(DevExpress.Xpf.Grid.GridControl.ItemsSourceProperty, new Binding
                {
                    Path = new PropertyPath(UiGridTemplate.Binding),
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
            }
            catch (Exception ex)
            {
                Log.Add(new Result().AddError("Błąd przy ustawianiu źródła danych tabeli").AddError(ex), true, true,
                    false);
            }
        }

        /// <summary>
        /// Refreshes the item sources of lookup editors, but only for columns that define a Filter,
        /// and only GridLookUpEditSettings editors.
        /// </summary>
        private void UpdateLookUpSource()
        {
            foreach (var editSettings in Columns.OfType<GridColumnEx>()
                .Where(c => c.EditSettings is GridLookUpEditSettings && !string.IsNullOrEmpty(c.UiColumn.Filter))
                .Select(c => c.EditSettings as GridLookUpEditSettings))
                editSettings.SetItemsSource();
        }

        /// <summary>
        /// Recreates TableSettings on every call. The feature tree is created only once and only
        /// for featurable item types. The attachment tab is recreated for attachable types.
        /// </summary>
        protected void CreatePanelControls()
        {
            TableSettings = new GridColumnChooserControl(this);
            if (IsFeatureable && FeatTreeControl == null)
                FeatTreeControl = new FeaturesTreeControl(this);
            if (IsAttachable)
                AttachmentTabControl = new AttachmentTab(false);
        }

        protected virtual void DataGridVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!_firstLoad || // No “first load”?
                !(bool) e.NewValue) // DataGridVisible removed?
                return;

            LoadColumns(); // Core “load columns” location!
            TableSettings?.SubscribeColumnsChanged();
            _firstLoad = false; // Remember that 1st load is done…
            IsVisibleChanged -= DataGridVisibleChanged; // Don’t ever load columns again!
        }

        /// <summary>
        /// The layout handler is attached before the template check, so the long-operation window
        /// is ended on the next layout pass even when there is no template. Columns come either
        /// from the grid's auto-population or from TemplateColumns, created inside BeginDataUpdate
        /// and BeginInit so the grid processes them in one batch. Saved side panels are reopened
        /// only after the columns exist.
        /// </summary>
        internal void LoadColumns()
        {
            GridView.LayoutUpdated += OnGridViewOnLayoutUpdated;
            if (UiGridTemplate == null)
                return;
            using (new WaitWindow.LongOperation("Ładowanie danych", true))
            {
                GridControl.BeginDataUpdate();
                GridView.BeginInit();

                // base code: Create columns
                if (UiGridTemplate.AutoPopulateColumns)
                    GridControl.PopulateColumns();
                else
                {
                    //first crerate default view columns 
                    var columns = TemplateColumns;
                    if (columns != null)
                        CreateColumns(columns);
                }

                // Each panel is restored only when the template recorded it as open and it applies
                // to the current item type.
                if (UiGridTemplate.PreviewState && PreviewFormContainer != null) ShowPreviewForm();
                if (UiGridTemplate.FeatureState && IsFeatureable) ShowFeatureForm();
                if (UiGridTemplate.AttachmentState && IsAttachable) ShowAttachmentForm();

                GridView.EndInit();
                GridControl.EndDataUpdate();
            }
        }

        public virtual void ExpandAllGroups()
        {
        }

        /// <summary>
        /// The prefilter bar appears only for a container that allows prefilters and only when this
        /// control is the window host.
        /// </summary>
        protected virtual void CreatePrefilterBar()
        {
            if (UiGridTemplate.Container != null && UiGridTemplate.Container.AllowPreFilter &&
                IsWindowHost) UiPreFilters.CreatePreFilters(this);
        }

        /// <summary>
        /// Only focus gained under the mouse redirects the static grid reference used by the custom
        /// filter operators. A null event argument is treated as a programmatic call and ignored.
        /// </summary>
        public void DataGridGotFocus(object sender, RoutedEventArgs e)
        {
            if (_isDesignMode || e == null)
                return;
            if (!IsMouseOver)
                return;
            UniCustomOperatorBase.GridControl = GridControl;
        }

        /// <summary>
        /// List and report containers use the container's text, other containers use the grid's own
        /// caption, and no container gives an empty string.
        /// </summary>
        internal string GridCaption
        {
            get
            {
                var currentContainer = UiDataGridTemplate.Container;
                if (currentContainer == null) return "";
                return currentContainer.IsList || currentContainer.IsReport
                    ? currentContainer.Text
                    : UiDataGridTemplate.Caption;
            }
        }

        /// <summary>
        /// Refreshing the grid means a full ReloadData, not just Refresh.
        /// </summary>
        public override void RefreshGrid()
        {
            ReloadData();
        }

        /// <summary>
        /// Without a container there are no bars. Otherwise the order is: a separator, the base
        /// bars, the action items via CreateGridExtensions, then the prefilter bar.
        /// </summary>
        public override void LoadBars()
        {
            if (UiDataGridTemplate.Container == null)
                return;
            UiBarManager.AddSeparator("Operacje użytkownika");
            base.LoadBars();
            CreateGridExtensions();
            CreatePrefilterBar();
        }

        /// <summary>
        /// After the base checks succeed, a field already shown as a column is rejected with an
        /// error, so the same binding cannot be added twice.
        /// </summary>
        public override Result CanAdd(TreeViewItemEx selNode)
        {
            var baseResult = base.CanAdd(selNode);
            if (baseResult.Succeed && ColumnExists(selNode.Binding))
                baseResult.AddError(
                    "Kolumna dla pola jest już dodana, jeśli chcesz dodać ponownie, użyj pola kalkulowanego.");
            return baseResult;
        }

        /// <summary>
        /// Builds the standard toolbar. Open needs AllowEdit and update rights. Add needs AllowAdd,
        /// a writable adapter and create rights. Remove needs AllowRemove, a writable adapter and
        /// delete rights. Add, Remove and Choose are bound to hide whenever IsReadOnly is true.
        /// </summary>
        protected void CreateEditButtons()
        {
            var container = UiDataGridTemplate.Container;
            if (UiDataGridTemplate == null || container == null) return;
            if (UiDataGridTemplate.AllowEdit && container.CanUpdate)
                CreateOpenButton();
            if (UiDataGridTemplate.AllowAdd && !IsAdapterReadOnly && container.CanCreate)
            {
                BarButtonItem addButton;
                // With custom add buttons or actions, "Nowy" becomes a drop-down built from them
                // and replaces the plain add button.
                if (UiDataGridTemplate.AddButtons.Any() || UiDataGridTemplate.AddButtonsActions.Any())
                {
                    var actions = new List<ActionEx>();
                    foreach (var action in UiDataGridTemplate.AddButtonsActions)
                    {
                        action.Container = UiGridTemplate.Container;
                        // Each iteration gets its own action and UiActionControl, created now with
                        // the current data context, so each menu entry invokes its own action.
                        var action1 = action;
                        var control = new UiActionControl(action1, DataContext, this);
                        actions.Add(new ActionEx(() =>
                        {
                            control.InvokeAction();
                        }, action1.Text, action1.Icon));
                    }

                    foreach (var button in UiDataGridTemplate.AddButtons)
                    {
                        var objType = UiHelper.ResolveType(button.Type);
                        // A button without Property creates a new object of its type. A button
                        // with Property opens a chooser and creates one new object for each chosen
                        // item. When the property does not exist on the type, the button is
                        // skipped.
                        if (string.IsNullOrEmpty(button.Property))
                        {
                            actions.Add(new ActionEx(() => { AddNewItem(objType); }, button));
                        }
                        else
                        {
                            var property = objType.GetProperty(button.Property);
                            if (property != null)
                                actions.Add(new ActionEx(() =>
                                {
                                    ChooseItems(objType, property, button.Filter, button.DefaultValues);
                                }, button));
                        }
                    }

                    addButton = UiBarManager.AddButton("Nowy", "addPosition", actions, CategoryName,
                        BarItemDisplayMode.Both, "Operacje użytkownika");
                }
                else
                    addButton = CreateAddButton();

                addButton.SetBinding(BarItem.IsVisibleProperty,
                    new Binding("IsReadOnly") {Converter = InverseBooleanConverter.Instance, Source = this});
            }

            if (UiDataGridTemplate.AllowRemove && !IsAdapterReadOnly && container.CanDelete)
                UiBarManager.AddButton("Usuń", CategoryName, DeleteItems, "delPosition", "Usuwa zaznaczone pozycje", null,
                        BarItemDisplayMode.Both, "Operacje użytkownika")
                    .SetBinding(BarItem.IsVisibleProperty,
                        new Binding("IsReadOnly") {Converter = InverseBooleanConverter.Instance, Source = this});
            UiBarManager.AddSeparator("Operacje użytkownika");
            // Refresh is also bound to F5 through the key gesture.
            if (UiDataGridTemplate.AllowRefresh)
                UiBarManager.AddButton("Odśwież", CategoryName, ReloadData, "refresh", "Odświeża widok",
                    new KeyGesture(Key.F5), BarItemDisplayMode.Both, "Operacje użytkownika");
            if (UiDataGridTemplate.AllowChoose)
                UiBarManager.AddButton("Wybierz", CategoryName, ChooseItems, "addGridSelected", "Otwiera okno wyboru",
                        null, BarItemDisplayMode.Both, "Operacje użytkownika")
                    .SetBinding(BarItem.IsVisibleProperty,
                        new Binding("IsReadOnly") {Converter = InverseBooleanConverter.Instance, Source = this});
        }

        protected void CreateOpenButton()
        {
            UiBarManager.AddButton("Otwórz", CategoryName, OpenItem, "editPosition", "Otwiera szczegóły wybranej pozycji",
                null, BarItemDisplayMode.Both, "Operacje użytkownika");
        }

        protected BarButtonItem CreateAddButton()
        {
            return UiBarManager.AddButton("Nowy", CategoryName, AddNewItem, "addPosition", "Dodaje nową pozycję",
                null, BarItemDisplayMode.Both, "Operacje użytkownika");
        }

        /// <summary>
        /// The chooser's items come from the template's script when it returns an IDbSet, and
        /// otherwise from a database query with ChooseFilter. Chosen items are added by
        /// ChooseItemWindowOnElementChoosed. When the window reports failure, no dialog is shown;
        /// otherwise Refresh runs after the modal dialog closes.
        /// </summary>
        private void ChooseItems()
        {
            var chooseWindow = new UiChooseWindow(ParentForm, LoadChooserCustomItemsSource() ??
                                                              UiHelper.SelectDbObjects(ItemType.FullName, UiDataGridTemplate.ChooseFilter, null, null)
                                                                  .Load(), this, true);
            chooseWindow.ElementChoosed += ChooseItemWindowOnElementChoosed;
            if (!chooseWindow.Succeed) return;
            chooseWindow.ShowDialog();
            Refresh();
        }

        /// <summary>
        /// Used by add buttons that name a property. Placeholders in the filter are replaced with
        /// values from DataContext, and the chooser lists objects of the property's type. For each
        /// chosen object, a new objType instance is created with the default values, its property
        /// is set to that object, and it is saved. The results are merged and logged, with the log
        /// flagged only on failure.
        /// </summary>
        private void ChooseItems(Type objType, PropertyInfo property, string filter, List<string> defaultValues)
        {
            var propType = property.PropertyType;
            var filterString = "";
            if (!string.IsNullOrEmpty(filter))
                filterString = FilterPropertiesRegex.Replace(filter,
                    m => PropertyNameToValue(m, DataContext));
            var chooseWindow = new UiChooseWindow(ParentForm,
                UiHelper.SelectDbObjects(propType.FullName, filterString, null, null).Load(), this, true);
            chooseWindow.ElementChoosed += (sender, choosedObj) =>
            {
                WaitWindow.BeginLongOperation("Dodawanie elementów", false);
                var result = new Result();
                // The chooser is expected to return an IList of IDbObject. Any other payload makes
                // these casts throw.
                foreach (var item in ((IList) choosedObj).Cast<IDbObject>())
                {
                    var newObject = (IDbObject) CreateItem(objType, defaultValues);

                    TypeHelper.SetMemberValue(newObject, property, item);
                    result.Append(newObject.Save());
                }

                Log.Add(result, result.Fail, false, result.Fail);
                WaitWindow.EndLongOperation();
            };
            if (!chooseWindow.Succeed) return;
            chooseWindow.ShowDialog();
        }

        /// <summary>
        /// In design mode no object is created and null is returned.
        /// </summary>
        private object CreateItem(Type objType, List<string> defaultValues)
        {
            return _isDesignMode ? null : UiControlCore.CreateObject(objType, defaultValues, UiGridTemplate.OnAdd, DataContext, true);
        }

        /// <summary>
        /// Returns the IDbSet produced by the template's chooser script. It returns null when no
        /// action is configured, no script is found, execution fails or the result is not an
        /// IDbSet, and the caller then falls back to a database query.
        /// </summary>
        private IDbSet LoadChooserCustomItemsSource()
        {
            var chooserItemsSourceAction = UiDataGridTemplate.ChooserItemSourceAction;
            IDbSet dbObjects = null;
            if (chooserItemsSourceAction != null)
            {
                if (_chooserItemsScript == null)
                {
                    var scriptAction = ActionScript.Get(WindowHost.ProductName, chooserItemsSourceAction);
                    _chooserItemsScript = scriptAction?.UiScript;
                }

                if (_chooserItemsScript != null)
                {
                    var result = _chooserItemsScript.Executer.Execute(chooserItemsSourceAction.Namespace,
                        chooserItemsSourceAction.Binding, UiDataGridTemplate, DataContext);
                    if (result.Succeed)
                        dbObjects = result.Data as IDbSet;
                }
            }

            return dbObjects;
        }

        /// <summary>
        /// Chosen objects are added straight into the bound IDbSet. Non-IDbSet sources or non-list
        /// payloads are ignored. A refresh follows only when RefreshOnAdd is set.
        /// </summary>
        private void ChooseItemWindowOnElementChoosed(object sender, object obj)
        {
            if (!(ItemsSource is IDbSet dbSet) || !(obj is IList objList))
                return;
            foreach (var item in objList.Cast<IDbObject>())
                dbSet.Add(item);
            if (UiDataGridTemplate.RefreshOnAdd)
                Refresh();
        }

        /// <summary>
        /// Moves focus from a CheckEdit to the next element and back again, a round trip that makes
        /// the editor lose focus. Other senders are ignored.
        /// </summary>
        protected static void UpdateBindingByMoveFocus(object sender)
        {
            if (!(sender is CheckEdit)) return;
            var curr = (CheckEdit) sender;
            curr.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            curr.Focus();
        }

        /// <summary>
        /// All three keys are ignored in read-only mode. Enter opens the focused item when update
        /// is allowed (OpenItem applies its own AllowEdit check), Delete removes the selection, and
        /// Insert adds a new item, each under the same permission checks as the toolbar.
        /// </summary>
        protected void DataGridOnKeyDown(object sender, KeyEventArgs e)
        {
            if (IsReadOnly) return;
            var container = UiDataGridTemplate.Container;
            switch (e.Key)
            {
                case Key.Return:
                    if (container.CanUpdate)
                        OpenItem();
                    break;
                case Key.Delete:
                    if (UiDataGridTemplate.AllowRemove && container.CanDelete)
                        DeleteItems();
                    break;
                case Key.Insert:
                    if (UiDataGridTemplate.AllowAdd && container.CanCreate)
                        AddNewItem();
                    break;
            }
        }

        /// <summary>
        /// Space clicks the chooser button of the focused column, if it has one (see
        /// CreateWindowChooserEditSettings), so the chooser can be opened from the keyboard.
        /// </summary>
        protected void DataGridKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                FocusedColumn?.Button?.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }

        public virtual void CreateGridExtensions()
        {
            CreateActionBarItems();
        }

        /// <summary>
        /// An action can appear in the toolbar menu, in the row context menu, or in both, depending
        /// on its Place flags. Each placement gets its own bar item with the same bindings. Actions
        /// without an icon use "actionDefault".
        /// </summary>
        private void CreateAction(UiActionBase uiAction, Action action, object dataContext)
        {
            var icon = !string.IsNullOrEmpty(uiAction.Icon) ? uiAction.Icon : "actionDefault";
            var keyGesture = UiBarManager.GetKeyGesture(uiAction.KeyGesture);
            if (uiAction.Place.HasFlag(UiButtonPlace.Menu))
            {
                var barUiButton = UiBarManager.AddButton(uiAction.Text, action, icon, uiAction.Description,
                    CategoryName, "Czynności",
                    keyGesture);
                SetBindings(uiAction, barUiButton, dataContext);
            }

            if (uiAction.Place.HasFlag(UiButtonPlace.Row))
            {
                var rowMenuItem = UiBarManager.CreateButton(uiAction.Text, CategoryName, action, icon,
                    uiAction.Description, keyGesture, false);
                SetBindings(uiAction, rowMenuItem, dataContext);
                AddRowMenuItem(rowMenuItem, uiAction.Text);
            }
        }

        /// <summary>
        /// A caption that names a submenu puts the item under a BarSubItem whose Content equals
        /// that name. The first such action creates the submenu and later ones reuse it, so actions
        /// sharing a submenu name are grouped. Other items go directly into the row menu.
        /// </summary>
        private void AddRowMenuItem(BarButtonItem menuItem, string caption)
        {
            var subMenuName = UiBarManager.GetSubMenuName(caption);

            if (string.IsNullOrEmpty(subMenuName))
                GridView.RowCellMenuCustomizations.Add(menuItem);
            else
            {
                var subItem = GridView.RowCellMenuCustomizations.OfType<BarSubItem>().FirstOrDefault(subItem1 => (string)subItem1.Content == subMenuName);
                if (subItem == null)
                {
                    subItem = UiBarManager.CreateBarItem<BarSubItem>(subMenuName, CategoryName, null, "empty");
                    GridView.RowCellMenuCustomizations.Add(subItem);
                }

                subItem.Items.Add(menuItem);
            }
        }

        /// <summary>
        /// Unless the action is AlwaysEditable, it is enabled only while the grid is not read-only.
        /// The optional visibility binding resolves against the given data context, falling back to
        /// the control's DataContext.
        /// </summary>
        private void SetBindings(UiActionBase uiAction, BarButtonItem barButton, object dataContext)
        {
            if (!uiAction.AlwaysEditable)
                barButton.SetBinding(IsEnabledProperty,
                    new Binding("IsReadOnly") {Converter = InverseBooleanConverter.Instance, Source = this});
            if (!string.IsNullOrEmpty(uiAction.IsVisibleBinding))
                barButton.SetBinding(BarItem.IsVisibleProperty,
                    new Binding(uiAction.IsVisibleBinding) {Source = dataContext ?? DataContext});
        }

        protected void ShowActionCreator()
        {
            var acw = new ActionCreatorWindow(this, false);
            acw.ShowDialog();
        }

        /// <summary>
        /// Double clicks on headers, empty space or other non-row areas give an invalid row handle
        /// and are ignored.
        /// </summary>
        protected void DataGridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!IsValidRowHandle(GridView.GetRowHandleByMouseEventArgs(e)))
                return;
            OpenItem();
        }

        /// <summary>
        /// Wraps whatever UiBarManager currently holds (the grid, set in CreateContent) in a fixed,
        /// captionless LayoutPanel inside the root group of a new DockLayoutManager. The manager
        /// then becomes the bar manager's child, and the bar manager is returned as the control's
        /// content. The side panels are later docked against this LayoutRoot.
        /// </summary>
        public FrameworkElement CreateContentControl()
        {
            _dockingLayout = new DockLayoutManager
            {
                MDIMergeStyle = MDIMergeStyle.Never, ClosedPanelsBarVisibility = ClosedPanelsBarVisibility.Never,
                UseLayoutRounding = false
            };
            var newChild = UiBarManager.Child;
            // The child is detached first because an element can have only one parent before it
            // goes into the layout panel.
            UiBarManager.Child = null;
            var layoutPanel1 = new LayoutPanel
            {
                AllowClose = false,
                AllowContextMenu = false,
                AllowFloat = false,
                AllowDock = false,
                AllowHide = false,
                ShowBorder = false,
                ShowCaption = false,
                Content = newChild
            };
            var layoutPanel2 = layoutPanel1;
            var layoutGroup1 = new LayoutGroup
            {
                ShowCaption = false,
                ShowControlBox = false,
                BorderThickness = new Thickness(0.0),
                ShowCloseButton = false,
                AllowFloat = false,
                AllowHide = false,
                AllowClose = false
            };
            var layoutGroup2 = layoutGroup1;
            layoutGroup2.Items.Add(layoutPanel2);
            _dockingLayout.LayoutRoot = layoutGroup2;
            _dockingLayout.DockItemEndDocking += DockingLayoutOnDockItemEndDocking;
            UiBarManager.Child = _dockingLayout;
            return UiBarManager;
        }

        /// <summary>
        /// Cancels any drag that would dock a panel as Fill or None, so panels can only be docked
        /// to a side.
        /// </summary>
        private void DockingLayoutOnDockItemEndDocking(object sender, DockItemDockingEventArgs e)
        {
            e.Cancel = e.DockType == DockType.Fill || e.DockType == DockType.None;
        }

        /// <summary>
        /// Clears the source only when it is an IList. Other sources are left as they are.
        /// </summary>
        public override void ClearDataSource() =>
            (GridControl.ItemsSource as IList)?.Clear();

        public void PostEditor()
        {
            GridView.PostEditor();
        }

        public void AddColumn(GridColumn column) => DataGrid.Columns.Add(column);

        public void RemoveColumn(GridColumn column) => DataGrid.Columns.Remove(column);

        /// <summary>
        /// Feature columns are bound as "Features[&lt;shortcut&gt;].Value", so the shortcut COL
        /// maps to "Features[COL].Value". The grid column and the matching template column are
        /// removed and the default view is saved. Nothing happens when the grid has no such column.
        /// </summary>
        public void RemoveFeatureColumnAndSave(FeatureDef fd)
        {
            var frColumn =
                Columns.FirstOrDefault(cl => cl.FieldName == $"Features[{fd.Shortcut}].Value");
            if (frColumn == null)
                return;
            Columns.Remove(frColumn);

            var uiColumn =
                UiGridTemplate.Columns.FirstOrDefault(c => c.Binding == $"Features[{fd.Shortcut}].Value");
            UiGridTemplate.Columns.Remove(uiColumn);
            TemplateHelper.SaveDefaultView(UiGridTemplate.Container);
        }

        public void MoveNextRow()
        {
            GridView.MoveNextRow();
        }

        public bool IsValidRowHandle(int rowHandle)
        {
            return DataGrid.IsValidRowHandle(rowHandle);
        }

        public void MovePrevRow()
        {
            GridView.MovePrevRow();
        }

        public void MoveFocusedRow(int visibleIndex)
        {
            GridView.MoveFocusedRow(visibleIndex);
        }

        /// <summary>
        /// Returns the row object for a grid row handle.
        /// </summary>
        public object GetRow(int rowHandle) => DataGrid.GetRow(rowHandle);

        /// <summary>
        /// Rebuilds the data from its source. When a static property named by the container's
        /// ItemsSource exists on ItemType, its IDbSet replaces the current one. A non-IDbSet source
        /// is rebound from DataContext first. The IDbSet is then detached, reloaded and reattached
        /// inside one data update, and focus goes back to the earlier row.
        /// </summary>
        public void ReloadData()
        {
            _isReloading = true;
            if (!_allowReloadData) Refresh();
            else
            {
                IDbSet dbSet = ItemsSource as IDbSet;
                var dataSource = UiDataGridTemplate.Container.ItemsSource;
                if (ItemType != null && !string.IsNullOrEmpty(dataSource))
                {
                    // GetValue with a null target reads a static property. An instance property
                    // found by these flags would throw here.
                    var psTables = ItemType.GetProperty(dataSource,
                        BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
                    if (psTables != null)
                        dbSet = psTables.GetValue(null, null) as IDbSet;
                }

                if (!(ItemsSource is IDbSet))
                    SetItemSource(DataContext);

                if (dbSet != null)
                {
                    WaitWindow.BeginLongOperation("Odświeżanie źródła danych", true);

                    DataGrid.BeginDataUpdate();
                    var focusedRowHandle = DataGrid.View.FocusedRowHandle;
                    DataGrid.ItemsSource = null;
                    dbSet.Reload();
                    DataGrid.ItemsSource = dbSet;
                    Refresh();
                    // Only a positive focused handle is restored, and the restore is deferred at
                    // Render priority so it runs after the grid has rebuilt its rows.
                    if (focusedRowHandle > 0)
                        SetFocusedRow(focusedRowHandle, DispatcherPriority.Render);
                    DataGrid.EndDataUpdate();
                    WaitWindow.EndLongOperation();
                }
            }

            _isReloading = false;

            // Only the window host owns the "refresh needed" status, so only it clears the flag
            // and reports the refresh.
            if (IsWindowHost)
                DataRefreshNeeded = false;
        }

        public void SetReloadAction(bool allowReload)
        {
            _allowReloadData = allowReload;
        }

        /// <summary>
        /// The getter always reports false for a window host, whatever AllowEditing is, and
        /// otherwise inverts AllowEditing. The setter updates the view and its visuals, raises
        /// PropertyChanged (which drives the new item row handler and the bar bindings), then calls
        /// the AllowEditingChanged hook.
        /// </summary>
        public override bool IsReadOnly
        {
            get => !IsWindowHost && !GridView.AllowEditing;
            set
            {
                GridView.AllowEditing = !value;
                SetReadOnlyVisual(GridView, value);
                OnPropertyChanged();
                AllowEditingChanged(!value);
            }
        }

        protected internal virtual void AllowEditingChanged(bool isEditing)
        {
        }

        /// <summary>
        /// Errors from RefreshData are logged, not thrown, so the long-operation window is always
        /// ended.
        /// </summary>
        public override void Refresh()
        {
            WaitWindow.BeginLongOperation("Odświeżanie źródła danych", false);
            try
            {
                DataGrid.RefreshData();
            }
            catch (Exception ex)
            {
                Log.Add(new Result().AddError("Błąd przy odświeżania źródła danych tabeli").AddError(ex), true, true,
                    false);
            }

            WaitWindow.EndLongOperation();
        }

        /// <summary>
        /// Each selected DbObject is reloaded from storage before its row is redrawn. Other row
        /// types are only redrawn.
        /// </summary>
        public void RefreshSelectedRows()
        {
            foreach (var handle in GetSelectedRowHandles())
            {
                if (DataGrid.GetRow(handle) is IDbObject dbObject)
                    dbObject.Reload(true);
                DataGrid.RefreshRow(handle);
            }
        }

        /// <summary>
        /// Saving stops when the user declines the non-optimal sort warning. Otherwise the grid
        /// state is copied into the template and the template is stored.
        /// </summary>
        public override void SaveView()
        {
            if (!IsSortOptimal()) return;
            SetUiTemplateProperties();
            SaveTemplate();
        }

        /// <summary>
        /// A sorted column counts as non-optimal when its FieldName is not a direct property of
        /// ItemType carrying DbFieldAttribute. Nested paths such as "Customer.Name" find no
        /// property and are always counted. With none found it returns true without asking.
        /// Otherwise it lists each as "Header [FieldName]" and returns the user's Yes or No.
        /// </summary>
        protected virtual bool IsSortOptimal()
        {
            var notOptimalSortedColumns = Columns.Where(c => c.IsSorted)
                .Select(c => new Tuple<GridColumn, PropertyInfo>(c, ItemType.GetProperty(c.FieldName)))
                .Where(tu => tu.Item2?.GetAttribute<DbFieldAttribute>() == null).ToArray();
            return !notOptimalSortedColumns.Any() || 
                   UiMessageBox.Show("Sortowanie po polu:" +
                                     string.Join(",",
                                         notOptimalSortedColumns.Select(
                                             p => $"{p.Item1.Header} [{p.Item1.FieldName}]")) +
                                     " jest nieoptymalne, czy chcesz zapisać widok?", "Nieoptymalne sortowanie",
                       MessageBoxButton.YesNo, MessageBoxImage.Exclamation, null, true) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// The template's column list is rebuilt from the grid's columns in visible-index order,
        /// each refreshed through SetColumnProperties. Rules with an empty expression are dropped
        /// and the current filter is saved.
        /// </summary>
        public override void SetUiTemplateProperties()
        {
            base.SetUiTemplateProperties();
            SetTabStates();
            var columns = Columns.OfType<GridColumnEx>().OrderBy(c => c.VisibleIndex);
            UiGridTemplate.Columns.Clear();
            foreach (var column in columns)
            {
                var col = SetColumnProperties(column);
                UiGridTemplate.Columns.Add(col);
            }

            ClearFormattingRules(UiGridTemplate.FormattingRules);
            SaveFilter();
        }

        /// <summary>
        /// Writes PreviewState on every save. The feature and attachment states are written only
        /// through the toggle buttons' bindings. Dock and size are stored only for visible panels:
        /// height for top or bottom docks, width otherwise.
        /// </summary>
        private void SetTabStates()
        {
            var previewVisible = _previewForm != null;
            var featureVisible = _featButton?.IsChecked ?? false;
            var attVisible = _attachmentButton?.IsChecked ?? false;
            UiGridTemplate.PreviewState = previewVisible;
            if (previewVisible)
            {
                var dockType = DockSituation.GetDockSituation(_previewPanel).Type;
                UiGridTemplate.PreviewDock = (Core.DockType)dockType;
                if (dockType == DockType.Bottom || dockType == DockType.Top)
                    UiGridTemplate.PreviewSize = _previewPanel.ActualHeight;
                else
                    UiGridTemplate.PreviewSize = _previewPanel.ActualWidth;
            }

            if (featureVisible)
            {
                var dockType = DockSituation.GetDockSituation(_featurePanel).Type;
                UiGridTemplate.FeatureDock = (Core.DockType)dockType;
                if (dockType == DockType.Bottom || dockType == DockType.Top)
                    UiGridTemplate.FeatureSize = _featurePanel.ActualHeight;
                else
                    UiGridTemplate.FeatureSize = _featurePanel.ActualWidth;
            }

            if (attVisible)
            {
                var dockType = DockSituation.GetDockSituation(_attachmentPanel).Type;
                UiGridTemplate.AttachmentDock = (Core.DockType)dockType;
                if (dockType == DockType.Bottom || dockType == DockType.Top)
                    UiGridTemplate.AttachemntSize = _attachmentPanel.ActualHeight;
                else UiGridTemplate.AttachemntSize = _attachmentPanel.ActualWidth;
            }
        }

        /// <summary>
        /// Updates the column's own template object (UiColumn) in place and returns that same
        /// instance, so the grid column and the template share it. Enum values are converted by
        /// name, which makes Enum.Parse throw when a grid value has no namesake in the template
        /// enum.
        /// </summary>
        internal static Column SetColumnProperties(GridColumnEx gridColumn)
        {
            var uiColumn = gridColumn.UiColumn;
            if (uiColumn.IsHidden && gridColumn.Visible)
                uiColumn.IsHidden = false;
            else if (!uiColumn.IsHidden && !gridColumn.Visible)
                uiColumn.IsHidden = true;

            uiColumn.Width = gridColumn.ActualWidth;
            uiColumn.IsReadonly = gridColumn.ReadOnly;
            uiColumn.Text = (string) gridColumn.HeaderCaption;
            uiColumn.GroupIndex = gridColumn.GroupIndex;
            uiColumn.GroupInterval =
                (UiColumnGroupInterval) Enum.Parse(typeof(UiColumnGroupInterval),
                    gridColumn.GroupInterval.ToString());
            SaveColumnSortOrder(gridColumn);
            SaveTotalSummary(gridColumn);
            SaveGroupSummary(gridColumn);
            SaveUnboundParameters(gridColumn);
            uiColumn.FilterPopupMode =
                (UiFilterPopupMode) Enum.Parse(typeof(UiFilterPopupMode), gridColumn.FilterPopupMode.ToString());
            ClearFormattingRules(uiColumn.FormattingRules);

            if (gridColumn.AutoFilterCriteria.HasValue)
                uiColumn.AutoFilterCriteria =
                    (UiClauseType) Enum.Parse(typeof(UiClauseType), gridColumn.AutoFilterCriteria.Value.ToString());
            return uiColumn;
        }

        /// <summary>
        /// The matches are copied with ToArray so that removing them does not break the
        /// enumeration.
        /// </summary>
        private static void ClearFormattingRules(ICollection<FormattingRule> formattingRules)
        {
            foreach (var clearing in formattingRules.Where(formattingRule =>
                    string.IsNullOrEmpty(formattingRule.Expression)).ToArray())
                formattingRules.Remove(clearing);
        }

        /// <summary>
        /// In design mode, a control that is not the window host never saves. Change notification
        /// is raised only when the container reports a successful save.
        /// </summary>
        public void SaveTemplate()
        {
            if (!IsWindowHost && _isDesignMode) return;
            if (UiGridTemplate.MainContainer.SaveUserTemplate(UiGridTemplate.ViewName, ParentForm))
                OnViewChangesSaved();
        }

        /// <summary>
        /// Only unbound columns (those with an expression) store their type and expression. Bound
        /// columns keep whatever was there before.
        /// </summary>
        private static void SaveUnboundParameters(GridColumnEx gridColumn)
        {
            if (string.IsNullOrEmpty(gridColumn.UnboundExpression))
                return;
            var uiCol = gridColumn.UiColumn;
            uiCol.UnboundType = gridColumn.UnboundType.ToString();
            uiCol.UnboundExpression = gridColumn.UnboundExpression;
        }

        private static void SaveGroupSummary(GridColumnEx grdCol)
        {
            grdCol.UiColumn.GroupSummary = SummariesToString(grdCol, grdCol.GridControl.GroupSummary);
        }

        /// <summary>
        /// Each visible summary for this column becomes "Type$Format", joined by ';'. A Sum with
        /// "{0:n2}" and a Count with "{0}" give "Sum${0:n2};Count${0}", which CreateGridSummaryItem
        /// parses back on load.
        /// </summary>
        private static string SummariesToString(GridColumnEx grdCol, IEnumerable<GridSummaryItem> summary)
        {
            return string.Join(";", summary.Where(gs => gs.Visible && gs.FieldName == grdCol.FieldName)
                .Select(si => $"{si.SummaryType}${si.DisplayFormat}"));
        }

        /// <summary>
        /// Stores the sort order by name, with None stored as null. LoadColumnSortOrder reverses
        /// this, turning null or empty into None.
        /// </summary>
        private static void SaveColumnSortOrder(GridColumnEx gridColumn)
        {
            var sortOrder = gridColumn.SortOrder.ToString();
            gridColumn.UiColumn.SortOrder = sortOrder == "None" ? null : sortOrder;
        }

        private void LoadColumnSortOrder(GridColumnEx grdCol)
        {
            var col = grdCol.UiColumn;
            grdCol.SortOrder = string.IsNullOrEmpty(col.SortOrder)
                ? ColumnSortOrder.None
                : (ColumnSortOrder) Enum.Parse(typeof(ColumnSortOrder), col.SortOrder);
        }

        /// <summary>
        /// When the column has no total summary collection, the previously stored string is kept.
        /// </summary>
        private static void SaveTotalSummary(GridColumnEx grdCol)
        {
            var col = grdCol.UiColumn;
            var totalSums = grdCol.TotalSummaries;
            if (totalSums != null)
                col.TotalSummary =
                    SummariesToString(grdCol,
                        totalSums.Select(ts => ts.Item).OfType<GridSummaryItem>());
        }

        /// <summary>
        /// Empty segments are dropped, so "Sum${0:n2};;Count" yields two summary items.
        /// </summary>
        private void AddTotalSummary(Column col, Type colType)
        {
            if (string.IsNullOrEmpty(col.TotalSummary))
                return;
            var allTotSums = col.TotalSummary.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);
            foreach (var tot in allTotSums)
            {
                AddTotalSummary(col, colType, tot);
            }
        }

        internal void AddTotalSummary(Column col, Type colType, string summary)
        {
            var isTimeSpanType = colType.Is<TimeSpan>();
            var item = CreateGridSummaryItem(col, summary, isTimeSpanType);
            TotalSummary.Add(item);
        }

        /// <summary>
        /// Copies the grid's filter into every UiDataGrid directly in the container. For a panel,
        /// it looks for an item with this grid's name. The first panel that holds such a UiDataGrid
        /// gets the filter, and the loop then stops, so later items are not visited.
        /// </summary>
        protected virtual void SaveFilter()
        {
            var items = ControlTemplate.Container?.Items;
            if (items == null) return;
            foreach (var item in items)
                if (item is UiDataGrid uiGrid)
                    uiGrid.GridFilter = DataGrid.FilterString;
                else if (item is UiPanel uiPanel)
                    if (uiPanel.Items.FirstOrDefault(it => it.Name == DataGrid.Name) is
                        UiDataGrid uiPanelGrid)
                    {
                        uiPanelGrid.GridFilter = DataGrid.FilterString;
                        break;
                    }
        }

        /// <summary>
        /// A template UIT action for new elements takes precedence. It opens its window with a
        /// fresh ItemType instance as the data context. Otherwise the regular add path runs for
        /// ItemType.
        /// </summary>
        private void AddNewItem()
        {
            if (UiDataGridTemplate.NewElementUitAction != null)
            {
                var dataContext = Activator.CreateInstance(ItemType);
                InvokeUitAction(dataContext, UiDataGridTemplate.NewElementUitAction);
                return;
            }

            AddNewItem(ItemType);
        }

        private void AddNewItem(Type itemType)
        {
            // Pending cell edits are committed before the new object is created.
            GridView.CommitEditing();
            AddItem(CreateItem(itemType));
        }

        /// <summary>
        /// With inline editing, the object is appended to an IList source (other sources are left
        /// untouched). A deferred step then focuses the new row and opens its editor once the grid
        /// has laid out the row. Without inline editing, a form opens, using the template's OnAdd
        /// form name when one is set.
        /// </summary>
        internal void AddItem(object newObject)
        {
            if (UiGridTemplate.EditInline)
            {
                if (ItemsSource is IList objList)
                {
                    objList.Add(newObject);
                    DataGrid.RefreshData();
                    GridView.UpdateLayout();
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var rowHandle = DataGrid.GetRowHandleByListIndex(objList.IndexOf(newObject));
                        var visibleIndex = DataGrid.GetRowVisibleIndexByHandle(rowHandle);
                        // A visible index of -1 means the row has no visible position, so
                        // selection falls back to the row handle.
                        if (visibleIndex != -1)
                            SetRowSelected(visibleIndex);
                        else
                            SetRowSelectedByRowHandle(rowHandle);
                        GridView.ShowEditor();
                    }));
                }

                return;
            }

            var onAdd = UiGridTemplate.OnAdd;
            if (!string.IsNullOrEmpty(onAdd))
            {
                UiView.OpenFormView(newObject, this, onAdd, !IsWindowHost, ParentForm, true);
                return;
            }

            UiView.OpenFormView(newObject, this, !IsWindowHost, ParentForm, true);
        }

        /// <summary>
        /// Applies the template's default values. When the feature tree is open, the new object
        /// also receives the feature values selected there.
        /// </summary>
        internal object CreateItem(Type itemType)
        {
            var newObject = CreateItem(itemType, UiDataGridTemplate.OnAddDefaultValues);
            if (IsFeatureable && FeatTreeControl.IsOpen)
                SetObjectFeatures(FeatTreeControl, newObject);
            return newObject;
        }

        /// <summary>
        /// In multi-select mode, the checked item nodes that have a FullName are grouped by feature
        /// definition, and the first node of each definition supplies its value. In single mode,
        /// the selected node is used when it is such an item. Objects that are not featurable are
        /// ignored.
        /// </summary>
        private static void SetObjectFeatures(FeaturesTreeControl featureControl, object newObject)
        {
            if (!(newObject is IFeaturable objFeature)) return;
            if (featureControl.SelectMany)
            {
                var nodes = featureControl.GetCheckedItems(featureControl.featureTree.Items).Where(it =>
                    it.ItemType == TreeViewItemType.Item && !String.IsNullOrEmpty(it.FullName)).ToArray();
                foreach (var def in nodes.Select(it => (FeatureDef) it.ItemObject).Distinct())
                {
                    var node = nodes.FirstOrDefault(it => (FeatureDef) it.ItemObject == def);
                    if (node != null)
                        objFeature.Features[def]?.SetValue(node.FullName);
                }
            }
            else
            {
                var node = (TreeViewItemEx) featureControl.FeatureTree.SelectedItem;
                if (node != null && node.ItemType == TreeViewItemType.Item && !String.IsNullOrEmpty(node.FullName))
                {
                    var def = node.ItemObject as FeatureDef;
                    objFeature.Features[def]?.SetValue(node.FullName);
                }
            }
        }

        protected virtual void Print() => new UiPrintsWindow(GridView, null, ItemType).ShowDialog();

        /// <summary>
        /// Nothing opens while a lookup editor is active, for report containers, or when no row is
        /// focused. The precedence is: the template's double-click script action (which also
        /// requires a container), then its UIT action with the row as context, then the edit form
        /// when AllowEdit is set.
        /// </summary>
        public void OpenItem()
        {
            if (DataGrid.View.ActiveEditor is LookUpEdit)
                return;
            if (UiGridTemplate.Container != null && UiGridTemplate.Container.IsReport)
                return;
            var row = DataGrid.GetRow(GridView.FocusedRowHandle);
            if (row == null)
                return;
            if (UiGridTemplate.DoubleClickAction != null)
            {
                var uiAction = UiGridTemplate.DoubleClickAction;
                if (UiGridTemplate.Container == null)
                    return;

                if (_doubleClickAction == null)
                    _doubleClickAction = new UiActionControl(uiAction, DataContext, this);

                var result = _doubleClickAction.InvokeScriptAction(false);
                if (result.Fail)
                    Log.Add(result, false, true);
            }
            else if (UiGridTemplate.DoubleClickUitAction != null)
                InvokeUitAction(row, UiGridTemplate.DoubleClickUitAction);
            else if (UiGridTemplate.AllowEdit)
                UiView.OpenFormView(FocusedRow, this, !IsWindowHost, ParentForm, false);
        }

        /// <summary>
        /// Loads the UIT container from assembly resources, a file or the database, according to
        /// UitType. Any other type leaves it null, and only the empty result is logged. On success,
        /// the window is shown modelessly and the result is still logged.
        /// </summary>
        private void InvokeUitAction(object dataContext, UitAction uitAction)
        {
            UitContainer uit = null;
            var result = new Result();
            switch (uitAction.UitType)
            {
                case UitType.Assembly:
                    uit = new UitContainer(uitAction.FileName, Core.TemplateModule.AssemblyResources);
                    break;
                case UitType.File:
                    uit = new UitContainer(uitAction.FileName);
                    break;
                case UitType.DataBase:
                    uit = new UitContainer();
                    uit.LoadFromDatabase(uitAction.FileName);
                    break;
            }

            if (uit != null)
            {
                var uitWindow = uit
                    .GetTemplate(uitAction.UitTemplateName)
                    .Create<Window>(dataContext, result, true);
                // If template creation fails, the result is logged and no window is shown.
                if (result.Fail)
                {
                    Log.Add(result);
                    return;
                }
                uitWindow?.Show();
            }

            Log.Add(result);
        }

        /// <summary>
        /// Deletes the selected rows after confirmation, with progress reporting. The selection is
        /// copied to an array first because removing items changes SelectedItems. Collected
        /// messages are shown in a result window, then the grid refreshes and RefreshOnDelete may
        /// refresh the view.
        /// </summary>
        protected internal virtual void DeleteItems()
        {
            if (SelectedRows.Count == 0)
                return;
            if (!UiControlCore.Question("Czy usunąć?", "Czy na pewno chcesz usunąć zaznaczone elementy?"))
                return;
            WaitWindow.BeginLongOperation("Usuwanie elementów", false);

            var result = new Result();
            var objects = SelectedRows.Cast<object>().ToArray();
            var items = ItemsSource as IList;
            // With DontRemoveFormDb or AllowChoose, database objects are only taken out of the
            // list and not deleted from the database.
            var isClearItems = UiGridTemplate.DontRemoveFormDb || UiGridTemplate.AllowChoose;
            Factory.SetProgress(p =>
            {
                p.Total = objects.Length;
            });
            for (var i = 0; i < objects.Length; i++)
            {
                Factory.SetProgress(p =>
                {
                    p.Position = i;
                });
                var item = objects[i];

                // A row locked by another user is not deleted. Its BeginEdit result goes into the
                // messages instead. Objects that are not DbObjects are just removed from the list.
                if (item is IEditable editable && editable.IsRemotelyLocked)
                    result.Append(editable.BeginEdit());
                else if (item is DbObject dbObject)
                    if (isClearItems)
                    {
                        if (items != null)
                        {
                            // An IDbSet is removed from by index, and other lists by Remove.
                            if (items is IDbSet dbSet)
                                dbSet.RemoveAt(dbSet.IndexOf(dbObject));
                            else
                                items.Remove(dbObject);
                        }
                    }
                    else DeleteItem(items, dbObject, result);
                else items?.Remove(item);
            }
            Factory.SetProgress(p =>
            {
                p.Total = 0;
            });
            WaitWindow.EndLongOperation();
            if (result.HasMessages)
                new UiResultWindow(result).ShowDialog();
            
            DataGrid.RefreshData();
            RefreshOnDelete();
        }

        /// <summary>
        /// Refreshes the whole view, not just this grid, and only when the template asks for it.
        /// </summary>
        public void RefreshOnDelete()
        {
            if (UiDataGridTemplate.RefreshOnDelete)
                View?.RefreshContent();
        }
        
        public void RefreshOnAdd()
        {
            if (UiDataGridTemplate.RefreshOnAdd)
                ReloadData();
        }

        /// <summary>
        /// Creation stops when the progress window is cancelled. A failure on one column is logged
        /// and the loop goes on with the next. Afterwards, any grouped column whose GroupIndex no
        /// longer equals its template value is set back to it.
        /// </summary>
        public void CreateColumns(IEnumerable<Column> columns)
        {
            foreach (var column in columns)
            {
                if (Factory.Progress?.Cancel ?? false)
                    break;
                try
                {
                    CreateGridControlColumn(column);
                }
                catch (Exception ex)
                {
                    Log.Add(new Result().AddError(ex), false, true, false);
                }
            }

            foreach (var gridColumn in Columns.OfType<GridColumnEx>()
                .Where(gc => gc.GroupIndex >= 0 && gc.GroupIndex != gc.UiColumn.GroupIndex))
                gridColumn.GroupIndex = gridColumn.UiColumn.GroupIndex;
        }

        /// <summary>
        /// Returns the first segment of a binding path, so "Customer.Name" gives "Customer". Null
        /// or empty gives null.
        /// </summary>
        public static string GetBindPropertyName(string binding)
        {
            if (string.IsNullOrEmpty(binding))
                return null;
            return binding.Split('.').FirstOrDefault();
        }

        /// <summary>
        /// Turns a template column into a grid column. A property without any rights gets no column
        /// (null). With no ItemType, or in design mode, permission checks are skipped, and without
        /// ItemType the column is returned before typing and before being added to the grid.
        /// Otherwise it resolves the property type, derives read-only state, builds editors,
        /// formats, summaries, sort and print style, and adds the column.
        /// </summary>
        public GridColumnEx CreateGridControlColumn(Column uiColumn)
        {
            var isDefault = _isDesignMode || ItemType == null;
            var bindProperty = uiColumn.Binding;
            if (!isDefault &&
                PropertyPermission.Get(ItemType, bindProperty) == PropertyRights.None)
                return null;

            // The popup mode is matched by name. A name with no match leaves the enum's default
            // value.
            Enum.TryParse(uiColumn.FilterPopupMode.ToString(), out FilterPopupMode filterPopup);

            var gridColumn = new GridColumnEx
            {
                Header = uiColumn.Text,
                FieldName = bindProperty,
                UiColumn = uiColumn,
                UiDataGridTemplate = UiDataGridTemplate,
                FilterPopupMode = filterPopup,
                UiDataGrid = this,
                GridDataType = ItemType,
                ImmediateUpdateAutoFilter = UiDataGridTemplate.ImmediateUpdateAutoFilter
            };

            if (ItemType != null)
            {
                gridColumn.SetBinding(ItemType, CanModifyView);
                if (!uiColumn.IsFeature)
                    uiColumn.PropertyType = GetBindPropertyType(uiColumn.Binding, ItemType) ?? GetPropType(uiColumn);
                else uiColumn.PropertyType = FeatureHelper.GetPropertyTypeByName(uiColumn.Binding, ItemType);
                var pi = gridColumn.PropertyInfo;
                // A property without a public setter makes the column read-only, except for
                // DbObject columns.
                if (pi != null && pi.GetSetMethod() == null && !uiColumn.IsDbObject)
                    gridColumn.ReadOnly = true;
            }

            gridColumn.Name = uiColumn.Name;
            if (uiColumn.Width > 0)
                gridColumn.Width = uiColumn.Width;
            // The column is read-only when the property cannot be written, the template says so,
            // or the user has only read rights.
            var columnReadOnly = gridColumn.ReadOnly || uiColumn.IsReadonly ||
                                 !isDefault && PropertyPermission.Get(ItemType, bindProperty) == PropertyRights.Read;
            gridColumn.ReadOnly = columnReadOnly;
            gridColumn.AllowEditing = columnReadOnly
                ? DevExpress.Utils.DefaultBoolean.False
                : DevExpress.Utils.DefaultBoolean.True;
            gridColumn.GroupInterval =
                (DevExpress.XtraGrid.ColumnGroupInterval) Enum.Parse(
                    typeof(DevExpress.XtraGrid.ColumnGroupInterval), uiColumn.GroupInterval.ToString());
            gridColumn.Visible = !uiColumn.IsHidden;
            if (UiDataGridTemplate.ShowCriteriaInAutoFilterRow && uiColumn.AutoFilterCriteria.HasValue)
                gridColumn.AutoFilterCriteria =
                    (ClauseType) Enum.Parse(typeof(ClauseType), uiColumn.AutoFilterCriteria.Value.ToString());
            if (!string.IsNullOrEmpty(uiColumn.Icon))
                gridColumn.SetIconTemplate();
            if (uiColumn.IsProgress)
                gridColumn.SetProgressTemplate();
            if (ItemType == null)
                return gridColumn;
            // The data type falls back from the column's own DataType to GetColumnDataType and
            // finally to string.
            var colType = gridColumn.DataType ??
                          GetColumnDataType(uiColumn, gridColumn, ItemType, GridControl) ??
                          typeof(string);
            gridColumn.DataType = colType;

            CreateEditSettings(gridColumn);
            AddColumnPropertyChangeEvents(gridColumn);
            AddColumnConditionalFormatting(gridColumn);
            // Boolean columns filter with Equals in the auto-filter row.
            if (colType == typeof(bool))
                gridColumn.AutoFilterCondition =
                    DevExpress.Xpf.Grid.AutoFilterCondition.Equals;
            if (colType == typeof(ImageSource))
                gridColumn.EditSettings = new ImageEditSettings {MaxWidth = 64};

            DataGrid.Columns.Add(gridColumn);
            CreateColumnSummaries(uiColumn, colType);
            LoadColumnSortOrder(gridColumn);
            CreatePrintStyle(gridColumn, colType);
            // The group index is applied after the column has been added, since grouping acts on
            // columns in the grid.
            gridColumn.GroupIndex = uiColumn.GroupIndex;

            return gridColumn;
        }

        /// <summary>
        /// Used when the grid's ItemsSource is bound by a path. It resolves the type of that path
        /// from ItemType, then the type of the column's first binding segment on it. Without such a
        /// binding, or when a type cannot be resolved, it returns null.
        /// </summary>
        public Type GetPropType(Column column)
        {
            var itemsSourceProperty =
                DataGrid.GetBindingExpression(DevExpress.Xpf.Grid.DataControlBase.ItemsSourceProperty);
            if (itemsSourceProperty == null)
                return null;
            var owner = UiHelper.GetPropertyType(itemsSourceProperty.ParentBinding.Path.Path, ItemType);
            return owner == null ? null : GetBindPropertyType(column.Binding, owner);
        }

        protected virtual void CreateColumnSummaries(Column uiColumn, Type colType)
        {
            AddTotalSummary(uiColumn, colType);
            AddGroupSummary(uiColumn, colType);
        }

        /// <summary>
        /// Print cells use a TextEdit style for text editors and a BaseEdit style otherwise, based
        /// on the shared default. The column's Excel format string is added only for date or
        /// numeric masks and for TimeSpan columns.
        /// </summary>
        private void CreatePrintStyle(GridColumnEx gridColumn, Type colType)
        {
            var style = new Style(gridColumn.EditSettings is TextEditSettings
                ? typeof(TextEdit)
                : typeof(BaseEdit));
            style.BasedOn = GridColumnEx.DefaultPrintCellStyle;
            var editSettings = gridColumn.EditSettings as TextEditSettings;
            if (CanSetXlsxFormat(colType, editSettings))
                style.Setters.Add(new Setter(TextExportSettings.XlsxFormatStringProperty,
                    gridColumn.ExcelFormatString));

            gridColumn.PrintCellStyle = style;
        }

        /// <summary>
        /// True for text settings with a DateTime or Numeric mask, and for TimeSpan or nullable
        /// TimeSpan columns with any editor.
        /// </summary>
        private static bool CanSetXlsxFormat(Type colType, TextEditSettings editSettings)
        {
            return editSettings != null && (editSettings.MaskType == MaskType.DateTime ||
                                            editSettings.MaskType == MaskType.Numeric) ||
                   colType == typeof(TimeSpan) || colType == typeof(TimeSpan?);
        }

        /// <summary>
        /// Takes the value computed by conditional formatting as the final appearance and marks the
        /// event handled, so no further appearance processing applies.
        /// </summary>
        protected void ViewOnCustomCellAppearance(object sender, CustomCellAppearanceEventArgs e)
        {
            object newValue = e.ConditionalValue;
            e.Result = newValue;
            e.Handled = true;
        }

        /// <summary>
        /// AddValueChanged keeps a reference to the handler for as long as it is registered, so
        /// each registration here is undone in RemovePropertyChangeEvents, which UnsubscribeEvents
        /// queues on dispose.
        /// </summary>
        protected virtual void AddPropertyChangeEvents()
        {
            DependencyPropertyDescriptor
                .FromProperty(DevExpress.Xpf.Grid.DataControlBase.FilterStringProperty,
                    typeof(DevExpress.Xpf.Grid.DataControlBase))
                .AddValueChanged(DataGrid, OnGridPropertyChange);
            DependencyPropertyDescriptor
                .FromProperty(GridViewBase.ShowGroupPanelProperty, typeof(GridViewBase))
                .AddValueChanged(DataGrid.View, OnGridPropertyChange);

            DependencyPropertyDescriptor
                .FromProperty(DataViewBase.ShowTotalSummaryProperty,
                    typeof(DataViewBase))
                .AddValueChanged(DataGrid.View, OnGridPropertyChange);
        }

        protected virtual void RemovePropertyChangeEvents()
        {
            DependencyPropertyDescriptor
                .FromProperty(DevExpress.Xpf.Grid.DataControlBase.FilterStringProperty,
                    typeof(DevExpress.Xpf.Grid.DataControlBase))
                .RemoveValueChanged(DataGrid, OnGridPropertyChange);
            DependencyPropertyDescriptor
                .FromProperty(GridViewBase.ShowGroupPanelProperty, typeof(GridViewBase))
                .RemoveValueChanged(DataGrid.View, OnGridPropertyChange);

            DependencyPropertyDescriptor
                .FromProperty(DataViewBase.ShowTotalSummaryProperty,
                    typeof(DataViewBase))
                .RemoveValueChanged(DataGrid.View, OnGridPropertyChange);
        }

        /// <summary>
        /// A change to any of these six column properties marks the view as modified.
        /// UnsubscribeEvents removes them again for every column present at that time.
        /// </summary>
        private void AddColumnPropertyChangeEvents(GridColumn gridColumn)
        {
            DependencyPropertyDescriptor.FromProperty(BaseColumn.HeaderProperty, typeof(GridColumn))
                .AddValueChanged(gridColumn, OnColumnPropertyChange);
            DependencyPropertyDescriptor.FromProperty(BaseColumn.VisibleProperty, typeof(GridColumn))
                .AddValueChanged(gridColumn, OnColumnPropertyChange);
            DependencyPropertyDescriptor.FromProperty(ColumnBase.ReadOnlyProperty, typeof(GridColumn))
                .AddValueChanged(gridColumn, OnColumnPropertyChange);
            DependencyPropertyDescriptor.FromProperty(ColumnBase.EditSettingsProperty, typeof(GridColumn))
                .AddValueChanged(gridColumn, OnColumnPropertyChange);
            DependencyPropertyDescriptor.FromProperty(ColumnBase.FilterPopupModeProperty, typeof(GridColumn))
                .AddValueChanged(gridColumn, OnColumnPropertyChange);
            DependencyPropertyDescriptor
                .FromProperty(ColumnBase.UnboundExpressionProperty, typeof(GridColumn))
                .AddValueChanged(gridColumn, OnColumnPropertyChange);
        }

        private void RemoveColumnPropertyChangeEvents(GridColumn gridColumn)
        {
            DependencyPropertyDescriptor.FromProperty(BaseColumn.HeaderProperty, typeof(GridColumn))
                .RemoveValueChanged(gridColumn, OnColumnPropertyChange);
            DependencyPropertyDescriptor.FromProperty(BaseColumn.VisibleProperty, typeof(GridColumn))
                .RemoveValueChanged(gridColumn, OnColumnPropertyChange);
            DependencyPropertyDescriptor.FromProperty(ColumnBase.ReadOnlyProperty, typeof(GridColumn))
                .RemoveValueChanged(gridColumn, OnColumnPropertyChange);
            DependencyPropertyDescriptor.FromProperty(ColumnBase.EditSettingsProperty, typeof(GridColumn))
                .RemoveValueChanged(gridColumn, OnColumnPropertyChange);
            DependencyPropertyDescriptor.FromProperty(ColumnBase.FilterPopupModeProperty, typeof(GridColumn))
                .RemoveValueChanged(gridColumn, OnColumnPropertyChange);
            DependencyPropertyDescriptor
                .FromProperty(ColumnBase.UnboundExpressionProperty, typeof(GridColumn))
                .RemoveValueChanged(gridColumn, OnColumnPropertyChange);
        }

        private void OnColumnPropertyChange(object sender, EventArgs e)
        {
            OnViewHasChanged();
        }

        /// <summary>
        /// For DataTable items, the type comes from the DataView column with the same name when the
        /// column is bound, otherwise from the feature definition, the unbound type or the field
        /// type. For other items, the first row object is passed along to help resolve nested
        /// property types, and feature columns use the feature lookup.
        /// </summary>
        public static Type GetColumnDataType(Column uiColumn, GridColumnEx gridColumn, Type itemType,
            GridControl gridControl = null)
        {
            if (itemType == typeof(DataTable))
            {
                if (gridControl != null && gridColumn.UnboundType == UnboundColumnType.Bound)
                    if (gridControl.ItemsSource is DataView dataView)
                    {
                        var dataColumn = dataView.Table.Columns[uiColumn.Binding];
                        if (dataColumn != null)
                            return dataColumn.DataType;
                    }

                var featureDefinition = gridColumn.FeatureDefinition;
                if ((DbObject) featureDefinition != null)
                    return featureDefinition.ValueType;
                return gridColumn.UnboundType != UnboundColumnType.Bound
                    ? gridColumn.UnboundType.GetColumnDataType()
                    : ((IDataColumnInfo) gridColumn).FieldType;
            }

            // With no grid given, the column's own grid supplies the data.
            if (gridControl == null)
                gridControl = gridColumn.GridControl;
            object rowObj = null;
            if (gridControl.ItemsSource is IEnumerable)
                rowObj = ((IEnumerable) gridControl.ItemsSource).OfType<object>().FirstOrDefault();
            return gridColumn.UnboundType != UnboundColumnType.Bound
                ? gridColumn.UnboundType.GetColumnDataType()
                : !uiColumn.IsFeature
                    ? UiControlCore.GetNestedPropertyType(uiColumn.Binding, itemType, rowObj)
                    : FeatureHelper.GetPropertyTypeByName(uiColumn.Binding, itemType);
        }

        /// <summary>
        /// Masks apply to masked, numeric or date columns, except editable DbObject columns that
        /// are not indexed. Chooser editors apply only to editable columns of known type that
        /// reference a DbObject, a subject interface or a Cast type, and that are not indexed
        /// unless they are feature columns. An image column's editor is set last and overrides the
        /// others.
        /// </summary>
        private void CreateEditSettings(GridColumnEx gridColumn)
        {
            var column = gridColumn.UiColumn;
            var isDbObject = column.IsDbObject;
            var isSubject = column.IsSubjectIface;
            var inlineEdit = UiDataGridTemplate.EditInline;
            var isReadOnly = gridColumn.ReadOnly || !inlineEdit;
            if (column.HasMask || gridColumn.IsNumeric || gridColumn.IsDateTime)
                if (!isDbObject || isReadOnly || column.IsIndexed)
                    gridColumn.SetMask();
            if (column.PropertyType != null)
                if (isDbObject || isSubject || !string.IsNullOrEmpty(column.Cast))
                    if (!isReadOnly)
                        if (!column.IsIndexed || column.IsFeature)
                            switch (column.Chooser)
                            {
                                case UiColumnChooserType.LookUp:
                                    CreateLookupChooserEditSettings(gridColumn);
                                    break;
                                case UiColumnChooserType.Window:
                                    CreateWindowChooserEditSettings(gridColumn);
                                    break;
                            }

            if (column.IsImage)
                CreateImageEditSettings(gridColumn);
        }


        private void CreateImageEditSettings(GridColumnEx gridColumn)
        {
            gridColumn.EditSettings = new ImageEditSettings
            {
                ShowMenu = false,
                Stretch = gridColumn.Stretch
            };
        }

        /// <summary>
        /// Builds a read-only text box with a single "next" button. Its click is forwarded as a
        /// routed Click on a ButtonEx, which runs ChooseButtonClick. The ButtonEx is stored on the
        /// column so DataGridKeyUp can trigger it with Space.
        /// </summary>
        private void CreateWindowChooserEditSettings(GridColumnEx gridColumn)
        {
            var buttonEditSettings = new ButtonEditSettings
            {
                IsTextEditable = false
            };
            gridColumn.EditSettings = buttonEditSettings;
            buttonEditSettings.AllowDefaultButton = false;
            var chooseButton = new ButtonInfo
            {
                ClickMode = ClickMode.Release, 
                GlyphKind = GlyphKind.Next
            };
            var button = new ButtonEx
            {
                Button = chooseButton
            };
            gridColumn.Button = button;
            button.Click += ChooseButtonClick;
            chooseButton.Click += (se, a) =>
            {
                button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            };
            buttonEditSettings.Buttons.Add(chooseButton);
        }

        /// <summary>
        /// When the column allows it, adds a minus button that clears the link through
        /// DelButtonOnClick, forwarded the same way as the chooser button.
        /// </summary>
        private void CreateLookupChooserEditSettings(GridColumnEx gridColumn)
        {
            var editSettings = new GridLookUpEditSettings(gridColumn, this);
            if (gridColumn.UiColumn.AllowDelButton)
            {
                var delButton = new ButtonInfo
                {
                    Content = "Usuń powiązanie",
                    ClickMode = ClickMode.Release,
                    GlyphKind = GlyphKind.Minus
                };
                var delButtonEx = new ButtonEx
                {
                    Button = delButton
                };
                delButtonEx.Click += DelButtonOnClick;
                delButton.Click += (se, a) =>
                {
                    delButtonEx.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                };
                editSettings.Buttons.Add(delButton);
            }

            gridColumn.EditSettings = editSettings;
        }

        /// <summary>
        /// Resolves only the first path segment, so "Customer.Name" on an order type gives the type
        /// of its Customer property.
        /// </summary>
        public static Type GetBindPropertyType(string binding, Type objType)
        {
            return UiHelper.GetPropertyType(GetBindPropertyName(binding), objType);
        }

        /// <summary>
        /// The editor settings are found through the button's Parent. Passing null to SetCellValue
        /// deletes a feature value or sets a plain property to null.
        /// </summary>
        private void DelButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            if (((ButtonEx) sender).Button?.Parent is GridLookUpEditSettings gESettings)
            {
                var gridColumn = gESettings.GridColumn;
                SetCellValue(gridColumn.UiColumn, null, gridColumn.GridControl.GetFocusedRow());
            }
        }

        /// <summary>
        /// Opens a chooser for the focused column and row. The column travels in Tag so that
        /// ChooseWindowElementChoosed knows which cell to set.
        /// </summary>
        private void ChooseButtonClick(object sender, RoutedEventArgs e)
        {
            var col = FocusedColumn?.UiColumn;
            if (col == null)
                return;

            var chooserItemSource = GetChooserItemSource(col, FocusedRow);
            var chooseWindow = new UiChooseWindow(ParentForm, chooserItemSource, this, false) {Tag = col};
            chooseWindow.ElementChoosed += ChooseWindowElementChoosed;
            if (!chooseWindow.Succeed) return;
            chooseWindow.ShowDialog();
        }

        /// <summary>
        /// Also sets col.PropertyName as a side effect. With a filter and a context, the filter's
        /// placeholders are filled from the context and one query is built for the type of the
        /// context's property. Otherwise the type comes from Cast or PropertyType, and subject
        /// interfaces expand to their subtypes ordered by SubjectSubtypeOrder (subtypes without the
        /// attribute sort first). Each type gets an unfiltered query.
        /// </summary>
        public static Dictionary<Type, IDbObjectCommand> GetChooserItemSource(Column col, object context)
        {
            col.PropertyName = !col.IsFeature ? GetBindPropertyName(col.Binding) : col.PropertyType.Name;

            Type chooserType;
            string filter;
            if (col.HasFilter && context != null)
            {
                filter = FilterPropertiesRegex.Replace(col.Filter,
                    m => PropertyNameToValue(m, context));
                var pi = context.GetType().GetProperty(col.PropertyName);
                return new Dictionary<Type, IDbObjectCommand>
                    {{pi.PropertyType, UiHelper.SelectDbObjects(pi.PropertyType.FullName, filter, null, null)}};
            }

            if (string.IsNullOrEmpty(col.Cast))
                chooserType = TypeResolver.ResolveType(col.PropertyType.FullName);
            else
                chooserType = TypeResolver.ResolveType(col.Cast);

            var types = !chooserType.IsSubjectIface()
                ? (IEnumerable<Type>) new[] {chooserType}
                : chooserType.GetSubTypes().OrderBy(t => (int?) t.GetAttribute<SubjectSubtypeOrderAttribute>()?.Order);

            return types.ToDictionary(t => t,
                t => UiHelper.SelectDbObjects(t.FullName, (System.Linq.Expressions.Expression) null, null, null, null));
        }

        /// <summary>
        /// The row and handle are taken only when the window has a grid. Otherwise the row stays
        /// null and the handle -1, which makes SetFocusedRow do nothing.
        /// </summary>
        private void ChooseWindowElementChoosed(object sender, object obj)
        {
            object row = null;
            var rowHandle = -1;

            var window = sender as UiChooseWindow;
            if (!(window?.Tag is Column uiColumn))
                return;
            if (window.DataGrid != null)
            {
                row = window.DataGrid.FocusedRow;
                rowHandle = GridView.FocusedRowHandle;
            }

            SetCellValue(uiColumn, obj, row);
            SetFocusedRow(rowHandle);
        }

        /// <summary>
        /// Deferred through the dispatcher at the given priority. A handle of -1 is ignored, and
        /// selection is updated only for GridViewBase views.
        /// </summary>
        private void SetFocusedRow(int rowHandle,
            DispatcherPriority priority = DispatcherPriority.Background)
        {
            var action = new Action(() =>
            {
                if (rowHandle == -1)
                    return;
                GridView.FocusedRowHandle = rowHandle;
                if (!(GridControl.View is GridViewBase))
                    return;
                SetRowSelectedByRowHandle(rowHandle);
            });
            Dispatcher.BeginInvoke(action, priority);
        }

        /// <summary>
        /// Feature bindings either set the auto-filter value (on the filter row) or update the
        /// focused row's feature, saving a value or deleting it when null. Plain bindings set the
        /// property on the focused data row through reflection. On the filter row, they set the
        /// auto-filter to the chosen object's bound value, or "" to clear it. Finally the grid
        /// refreshes and refocuses, and the focused row is redrawn.
        /// </summary>
        private void SetCellValue(Column uiColumn, object value, object row = null)
        {
            var frh = GridView.FocusedRowHandle;
            if (UiHelper.IsFeatureBinding(uiColumn.Binding))
            {
                Feature feature = null;
                if (frh == FilterRowHandle)
                {
                    var propertyString =
                        FeatureHelper.GetObjectPropertyString(uiColumn.Binding,
                            UiHelper.GetGenericObjectType(value));

                    DataGrid.Columns[FocusedColumn.FieldName].AutoFilterValue =
                        UiControlCore.GetNestedPropertyValue(propertyString, value);
                }
                else feature = ((IFeaturable) FocusedRow).Features[UiHelper.GetFeatureBindingIndex(uiColumn.Binding)];

                if (feature != null)
                {
                    if (value != null)
                    {
                        feature.SetValue(value);
                        Log.Add(feature.Save(), false, true);
                    }
                    else
                    {
                        Log.Add(feature.Delete(), false, true);
                    }
                }
            }
            else if (FocusedRow != null && frh != FilterRowHandle)
            {
                var pi = FocusedRow.GetType().GetProperty(uiColumn.PropertyName);
                pi.SetValue(FocusedRow, value);
            }
            else if (row != null || value == null)
            {
                if (frh == FilterRowHandle)
                    DataGrid.Columns[FocusedColumn.FieldName].AutoFilterValue = value == null
                        ? ""
                        : UiControlCore.GetNestedPropertyValue(uiColumn.Binding, value);
            }

            DataGrid.RefreshData();
            DataGrid.Focus();
            RefreshRowByMoving();
        }

        /// <summary>
        /// The part of the binding before ".Features[" names the object that owns the features.
        /// "Customer.Features[X].Value" resolves Customer's type, while a binding without a prefix
        /// falls back to objectType. The unbound type and context follow from the feature.
        /// Dictionary features get a dictionary editor, and script features without a setter become
        /// read-only.
        /// </summary>
        public static void SetFeatureBinding(GridColumnEx gridColumn, Type objectType, object obj = null)
        {
            var binding = gridColumn.UiColumn.Binding;
            var skipCount = binding.IndexOf(".Features[");
            var propertyType = UiControlCore.GetNestedPropertyType(binding.Substring(0, skipCount > 0 ? skipCount : 0),
                objectType, obj);
            var shortCut = UiHelper.GetFeatureBindingIndex(binding);
            if (propertyType == null)
                propertyType = objectType;
            gridColumn.UnboundType = FeatureHelper.GetUnboundColumnType(shortCut, propertyType);
            gridColumn.SetFeatureContextType(propertyType);
            var feature = gridColumn.FeatureDefinition;
            if ((DbObject) feature == null)
                return;
            if (feature.IsDictionary)
                gridColumn.EditSettings = FeatureHelper.CreateDictionaryEditSettings(feature);
            if (feature.IsScript && !feature.HasSetMethod)
                gridColumn.ReadOnly = true;
        }

        /// <summary>
        /// The stored unbound type is parsed by name. Null or unknown names fall back to Object.
        /// </summary>
        public static void SetUnboundExpression(GridColumnEx gridColumn, bool allowEdit)
        {
            gridColumn.UnboundExpression = gridColumn.UiColumn.UnboundExpression;
            gridColumn.AllowUnboundExpressionEditor = allowEdit;
            gridColumn.UnboundType = Enum.TryParse(gridColumn.UiColumn.UnboundType, out UnboundColumnType unboundType)
                ? unboundType
                : UnboundColumnType.Object;
        }

        /// <summary>
        /// Same ';'-separated format as total summaries. Segments that produce no item are skipped.
        /// </summary>
        private void AddGroupSummary(Column col, Type colType)
        {
            if (string.IsNullOrEmpty(col.GroupSummary))
                return;
            var allGroupSums = col.GroupSummary.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);
            var isTimeSpanType = colType.Is<TimeSpan>();
            foreach (var grpSum in allGroupSums.Select(sum => CreateGridSummaryItem(col, sum, isTimeSpanType))
                .Where(sum => sum != null))
                DataGrid.GroupSummary.Add(grpSum);
        }

        /// <summary>
        /// Parses "Type$Format". "Sum${0:n2}" gives a Sum with that format. Only a string with
        /// exactly one '$' uses the stored format; otherwise SetDisplayFormat builds one from the
        /// whole string and the column mask. An unknown type name makes Enum.Parse throw. TimeSpan
        /// totals are displayed through a converter bound to the summary value.
        /// </summary>
        private GridSummaryItem CreateGridSummaryItem(Column col, string summary, bool isTimeSpanType = false)
        {
            var sumTypeStr = summary.Split('$');
            if (!sumTypeStr.Any()) return null;
            var sumType = (SummaryItemType) Enum.Parse(typeof(SummaryItemType), sumTypeStr[0]);
            var gridSummaryItem = new GridSummaryItem
            {
                FieldName = col.Binding,
                SummaryType = sumType,
                ShowInColumn = col.Binding,
                CalculationMode = UiGridTemplate.SummarySelected
                    ? GridSummaryCalculationMode.SelectedRows
                    : GridSummaryCalculationMode.AllRows
            };
            if (sumTypeStr.Length == 2)
                gridSummaryItem.DisplayFormat = sumTypeStr[1];
            else
                SetDisplayFormat(gridSummaryItem, summary, col.Mask);
            if (isTimeSpanType)
            {
                gridSummaryItem.TotalSummaryElementStyle = new Style(typeof(System.Windows.Documents.Run));
                gridSummaryItem.TotalSummaryElementStyle.Setters.Add(new Setter
                {
                    Property = System.Windows.Documents.Run.TextProperty,
                    Value = new Binding("Value")
                    {
                        Mode = BindingMode.OneWay,
                        Converter = TimeSpanToTotalSummaryConverter.Instance,
                        ConverterParameter = gridSummaryItem
                    }
                });
            }

            return gridSummaryItem;
        }

        /// <summary>
        /// Count always uses "n0": "Count" gives "Count={0:n0}". Other types use the column mask,
        /// so "Sum" with mask "n2" gives "Sum={0:n2}".
        /// </summary>
        internal static void SetDisplayFormat(ISummaryItem summaryItem, string summary, string colMask)
        {
            summaryItem.DisplayFormat =
                summaryItem.SummaryType == SummaryItemType.Count
                    ? summary + "={0:n0}"
                    : summary + "={0:" + colMask + "}";
        }

        /// <summary>
        /// Redraws the focused row by stepping off it and back. On the last row it moves up and
        /// then down, otherwise down and then up, so focus ends on the original row either way. The
        /// focused column then regains focus.
        /// </summary>
        private void RefreshRowByMoving()
        {
            if (GridView.FocusedRowHandle == VisibleRowCount - 1)
            {
                MovePrevRow();
                MoveNextRow();
            }
            else
            {
                MoveNextRow();
                MovePrevRow();
            }

            FocusedColumn.Focus();
        }

        /// <summary>
        /// Builds the grid from the template through the control factory and gives it the
        /// subclass's view. The filter comes from the default view when there is one, otherwise
        /// from the template. Sorting events drive the cancellable wait window, and a detail grid
        /// is added when the template defines one.
        /// </summary>
        private GridControl CreateGridControl(object dataContext)
        {
            var uiGridTemplate = UiGridTemplate;
            var gridAutoPopulate = UiControlCore.CreateUiControl<GridAutoPopulate>(uiGridTemplate, dataContext);
            gridAutoPopulate.UiDataControl = this;
            gridAutoPopulate.View = CreateGridView(uiGridTemplate, gridAutoPopulate);
            gridAutoPopulate.View.EditorShowMode = EditorShowMode.MouseDown;
            gridAutoPopulate.AutoExpandAllGroups = uiGridTemplate.ExpandGroupsOnLoad;
            var gridFilter = uiGridTemplate.DefaultView?.GridFilter ?? uiGridTemplate.GridFilter;
            if (!string.IsNullOrEmpty(gridFilter))
                gridAutoPopulate.FilterString = gridFilter;
            gridAutoPopulate.ShowBorder = false;
            gridAutoPopulate.Padding = new Thickness(0.0);
            gridAutoPopulate.Margin = new Thickness(0.0);
            gridAutoPopulate.BorderBrush = Brushes.Transparent;
            gridAutoPopulate.BorderThickness = new Thickness(0.0);
            gridAutoPopulate.View.ShowGridMenu += GridMenuCustomization.GridViewOnShowGridMenu;
            gridAutoPopulate.StartSorting += DataGridOnStartSorting;
            gridAutoPopulate.EndSorting += DataGridOnEndSorting;

            if (UiGridTemplate.DetailGrid != null)
                CreateDetailGrid(gridAutoPopulate);
            return gridAutoPopulate;
        }

        /// <summary>
        /// Applies only to inline editing. With AllowAdd, the new item row follows IsReadOnly
        /// (Bottom while editable, None otherwise) and the subclass sets up row creation. Without
        /// it, the row is hidden.
        /// </summary>
        protected void SetupNewItemRow()
        {
            if (!UiGridTemplate.EditInline) return;
            if (UiGridTemplate.AllowAdd)
            {
                PropertyChanged += (sender, args) =>
                {
                    if (args.PropertyName == "IsReadOnly")
                        NewItemRowPosition = GetNewItemRowPosition(!IsReadOnly);
                };
                SetupCreateNewRow();
            }
            else
                NewItemRowPosition = GetNewItemRowPosition(false);
        }

        protected abstract void CreateRowsSummary();
        protected abstract void SetupCreateNewRow();

        /// <summary>
        /// Opens a cancellable wait window listing the sorted headers in sort order, such as
        /// "'Name', 'Date'".
        /// </summary>
        private void DataGridOnStartSorting(object sender, RoutedEventArgs e)
        {
            var sortedColumns = Columns.Where(c => c.IsSorted).OrderBy(c => c.SortIndex).Select(c =>
                "'" + c.Header + "'");
            WaitWindow.BeginLongOperation(
                "Sortowanie: " + string.Join(", ", sortedColumns), true);
        }

        /// <summary>
        /// When the user cancelled, the source is detached and the cancel flag is set, so
        /// NoDataText shows the interrupted-sort message. The next ItemsSource assignment clears
        /// the sort.
        /// </summary>
        private void DataGridOnEndSorting(object sender, RoutedEventArgs e)
        {
            if (Factory.Progress.Cancel)
            {
                ItemsSource = null;
                _sortCanceled = true;
                OnVisibleRowChanged();
            }

            WaitWindow.EndLongOperation();
        }

        private void OnVisibleRowChanged()
        {
            OnPropertyChanged(nameof(NoDataText));
            OnPropertyChanged(nameof(VisibleRowCount));
        }

        /// <summary>
        /// Adds the expand column and leaves the detail view setup to the virtual SetDetailView,
        /// which does nothing in this class.
        /// </summary>
        private void CreateDetailGrid(DevExpress.Xpf.Grid.GridControl dataGrid)
        {
            dataGrid.Columns.Add(new DevExpress.Xpf.Grid.GridExpandColumn());
            SetDetailView(dataGrid.View, UiDataGridTemplate.DetailGrid);
        }

        public FrameworkElement GetRowElementByMouseEventArgs(MouseEventArgs mouseEventArgs) =>
            GridView.GetRowElementByMouseEventArgs(mouseEventArgs);

        public int GetRowHandleByMouseEventArgs(MouseButtonEventArgs mouseButtonEventArgs) =>
            GridView.GetRowHandleByMouseEventArgs(mouseButtonEventArgs);

        protected abstract GridDataViewBase CreateGridView(UiDataGrid uiDataGrid, GridAutoPopulate dataGrid);

        /// <summary>
        /// Subscribes only when the template allows notifications and the item type is known and
        /// has a table adapter.
        /// </summary>
        protected void SubscribeObjectChangedEvents(object sender, RoutedEventArgs e)
        {
            if (!UiGridTemplate.AllowNotifications || ItemType == null)
                return;

            var tableAdapter = Factory.GetTableAdapter(ItemType);
            if (tableAdapter != null)
                tableAdapter.ObjectChanged += OnObjectChanged;
        }

        /// <summary>
        /// Resets the subscription flag so a later Loaded event can subscribe again. It does so
        /// only under the same conditions as subscribing.
        /// </summary>
        protected void UnSubscribeObjectChangedEvents(object sender, RoutedEventArgs e)
        {
            if (!UiGridTemplate.AllowNotifications || ItemType == null)
                return;
            _eventsSubscribes = false;
            var tableAdapter = Factory.GetTableAdapter(ItemType);
            if (tableAdapter != null)
                tableAdapter.ObjectChanged -= OnObjectChanged;
        }

        /// <summary>
        /// Handles adapter notifications on the grid's dispatcher at DataBind priority, after a
        /// disposal check, and only for IDbSet sources. For remote insert, update and delete, it
        /// either reloads all data and then continues with the local handling, or flags the view as
        /// stale for window hosts and stops.
        /// </summary>
        private void OnObjectChanged(object sender, ObjectChangedEventArgs args)
        {
            DataGrid.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
            {
                if (_isDisposed)
                    return;
                if (!(ItemsSource is IEnumerable enumerable))
                    return;
                var dbList = enumerable.Cast<DbObject>();
                if (!(ItemsSource is IDbSet dbSet))
                    return;
                switch (args.Operation)
                {
                    case OperationType.Insert:

                        if (args.IsRemote)
                        {
                            if (UiGridTemplate.RefreshDataOnNotification)
                                ReloadData();
                            else
                            {
                                if (IsWindowHost)
                                    DataRefreshNeeded = true;
                                break;
                            }
                        }

                        // An object that is already in the list is not added twice.
                        if (dbList.Any(obj => obj.Id == args.DbObjectId))
                            break;

                        // Loads the object by id when the notification did not carry it. It is
                        // added only when no enabled query filter is active and the set reports a
                        // match, followed by a grid refresh at Send priority.
                        void UpdateData()
                        {
                            var dbObj = args.DbObject;
                            if (dbObj == null)
                            {
                                dbObj = (DbObject) ((TableAdapter) sender).CreateObject();
                                if (dbObj.Load(args.DbObjectId).Fail)
                                    return;
                            }

                            if (!Filters.OfType<QueryFilter>().Any(f => f.UiFilter.IsEnabled))
                                if (dbSet.IsMatch(dbObj) == true)
                                {
                                    dbSet.Add(dbObj);
                                    Dispatcher.BeginInvoke(DispatcherPriority.Send,
                                        new Action(() => { DataGrid.RefreshData(); }));
                                }
                        }

                        UpdateData();
                        break;
                    case OperationType.Update:
                        if (args.IsRemote)
                        {
                            if (UiGridTemplate.RefreshDataOnNotification)
                                ReloadData();
                            else
                            {
                                if (IsWindowHost)
                                    DataRefreshNeeded = true;
                                break;
                            }
                        }

                        // An update for an object not in the list is handled like an insert. A
                        // known object is reloaded and its row redrawn at Render priority.
                        var changedObject = dbList.FirstOrDefault(obj => obj.Id == args.DbObjectId);
                        if (changedObject == null)
                        {
                            UpdateData();
                            return;
                        }

                        changedObject.Reload(args.IsRemote);

                        Dispatcher.BeginInvoke(DispatcherPriority.Render,
                            new Action(() => RefreshRow(dbSet, changedObject)));
                        break;
                    case OperationType.Delete:
                        if (args.IsRemote)
                        {
                            if (UiGridTemplate.RefreshDataOnNotification)
                                ReloadData();
                            else
                            {
                                if (IsWindowHost)
                                    DataRefreshNeeded = true;
                                break;
                            }
                        }

                        // The object is marked as deleted and taken out of the set, and the grid
                        // refreshes at once.
                        var dbObject1 = dbList.FirstOrDefault(obj => obj.Id == args.DbObjectId);
                        if (dbObject1 != null)
                        {
                            dbObject1.SetDeleted();
                            dbSet.Remove(dbObject1);
                            DataGrid.RefreshData();
                        }

                        break;
                    // Remote edit start and end set or clear IsRemotelyLocked. DeleteItems checks
                    // that flag and refuses to delete locked rows.
                    case OperationType.BeginEdit:
                    case OperationType.EndEdit:
                        if (args.IsRemote)
                        {
                            var editable = dbList.FirstOrDefault(obj => obj.Id == args.DbObjectId) as IEditable;
                            if (editable == null)
                                return;
                            editable.IsRemotelyLocked = args.Operation == OperationType.BeginEdit;
                        }

                        break;
                }
            }));
        }

        /// <summary>
        /// Redraws the row of the changed object and rebinds its masked TimeSpan columns. When that
        /// row is focused and refresh on notification is allowed, the open preview reloads.
        /// </summary>
        private void RefreshRow(IDbSet sourceDbSet, DbObject dbObject)
        {
            var rowHandle = DataGrid.GetRowHandleByListIndex(sourceDbSet.IndexOf(dbObject));
            DataGrid.RefreshRow(rowHandle);

            foreach (var tsCol in Columns.OfType<GridColumnEx>().Where(c => c.UiColumn.HasMask && c.IsTimeSpan))
                tsCol.UpdateTimeSpanBinding(rowHandle);

            if (DataGrid.View.FocusedRowHandle == rowHandle && _previewForm != null &&
                !UiDataGridTemplate.DisableRefreshPreviewOnNotification)
                _previewForm.ReloadContent(true, false);
        }

        public void FocusGrid()
        {
            WpfProvider.Focus(DataGrid);
        }

        public IEnumerable<string> GetUnboundNames()
        {
            return Enum.GetNames(typeof(UnboundColumnType));
        }

        /// <summary>
        /// Creates a hidden helper column that the expression editor can target. RemoveTempField
        /// removes it, and GetTempFieldExpression reads its result. Without property rights the
        /// column is null.
        /// </summary>
        public DXFrameworkContentElement AddTempField()
        {
            _tmpColumn = CreateGridControlColumn(new Column
            {
                Binding = "newTmpUnboundColumn",
                IsHidden = true
            });
            return _tmpColumn;
        }

        /// <summary>
        /// The binding is "Unbound_" plus the header's letters and digits, so "Net price %" becomes
        /// "Unbound_Netprice". Headers that reduce to the same characters get the same binding.
        /// </summary>
        public void AddNewUnboundColumn(string fieldHeader, string expression, string unboundTypeName)
        {
            var uiColumn = new Column
            {
                Text = fieldHeader,
                Name = "col".GetUniqueName(),
                UnboundExpression = expression,
                UnboundType = unboundTypeName,
                Binding = "Unbound_" + new string(fieldHeader.Where(char.IsLetterOrDigit).ToArray())
            };
            CreateGridControlColumn(uiColumn);
            UiGridTemplate.Columns.Add(uiColumn);
        }

        public void RemoveTempField()
        {
            Columns.Remove(_tmpColumn);
        }

        /// <summary>
        /// Edits the given column, or the temp column when none is given. The expression is applied
        /// only when the dialog closes with true.
        /// </summary>
        public void ShowUnboundExpressionEditor(Window owner, DXFrameworkContentElement column = null)
        {
            var gridColumn = (ColumnBase) column ?? _tmpColumn;
            var uc = new ExpressionEditorControl(gridColumn);
            DialogClosedDelegate closedDelegate = dialogResult =>
            {
                if (dialogResult.GetValueOrDefault())
                    gridColumn.UnboundExpression = uc.Expression;
            };
            ShowUnboundExpressionEditor(uc, closedDelegate, owner);
        }

        public string GetTempFieldExpression()
        {
            return _tmpColumn?.UnboundExpression;
        }

        /// <summary>
        /// Sets drop permission on both the grid and this control.
        /// </summary>
        public bool AllowFieldDrop
        {
            set => DataGrid.AllowDrop = AllowDrop = value;
        }

        public override object DataSource => ItemsSource;

        public DevExpress.Data.DataController DataController => GridControl.DataController;

        public string NoDataText => !_sortCanceled ? "Brak danych." : "Sortowanie zostało przerwane.";

        protected override void SetDataSource(IList dbObjects)
        {
            ItemsSource = dbObjects;
        }

        /// <summary>
        ///     Zwalnia zasoby.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            UnsubscribeEvents();
            if (TableSettings?.Parent is UiBaseWindow settingsWindow)
            {
                settingsWindow.State.Store();
                settingsWindow.Close();
            }

            TableSettings = null;
            AttachmentTabControl = null;
            FeatTreeControl = null;

            if (_lastFocusedView == GridView)
                _lastFocusedView = null;
            _previewForm?.Dispose();
            _isDisposed = true;
        }

        /// <summary>
        /// The bar manager and grid property handlers are removed later at Render priority. Column
        /// handlers and the adapter subscription are removed at once.
        /// </summary>
        public void UnsubscribeEvents()
        {
            if (UiBarManager != null)
                Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                {
                    UiBarManager.UnsubscribeEvents();
                    RemovePropertyChangeEvents();
                }));

            Columns.ForEach(RemoveColumnPropertyChangeEvents);
            UnSubscribeObjectChangedEvents(null, null);
        }

        internal static NewItemRowPosition GetNewItemRowPosition(bool visible)
        {
            return visible ? NewItemRowPosition.Bottom : NewItemRowPosition.None;
        }

        /// <summary>
        /// Builds the actions and UIT actions that are enabled, in descending priority. Without a
        /// data context, none are created.
        /// </summary>
        public virtual void CreateActionBarItems()
        {
            if (DataContext == null)
                return;
            UiGridTemplate.Actions.Cast<UiActionBase>().Concat(UiGridTemplate.UitActions)
                .Where(ac => ac.IsEnabled).OrderByDescending(ac => ac.Priority)
                .ForEach(CreateAction);
        }

        /// <summary>
        /// Script actions get the grid's container and a control whose invocation context also
        /// drives their visibility binding. UIT actions log the result of each invocation.
        /// </summary>
        private void CreateAction(UiActionBase obj)
        {
            switch (obj)
            {
                case UiAction action:
                    action.Container = UiGridTemplate.Container;
                    var control = new UiActionControl(action, DataContext, this);
                    CreateAction(action, () =>
                    {
                        control.InvokeAction();
                    }, control.InvokeContext);

                    break;
                case UitAction uitAction:
                    var uitControl = new UitActionControl(uitAction, DataContext, this);
                    CreateAction(uitAction, () => { Log.Add(uitControl.InvokeAction(this)); }, null);
                    break;
            }
        }

        /// <summary>
        /// Clears only the links of the toolbar menu that CreateAction fills. Row menu items are
        /// not touched.
        /// </summary>
        private void ClearActionBarItems()
        {
            UiBarManager.GetMenu("Czynności")?.ItemLinks.Clear();
        }

        public void ReloadActionBarItems()
        {
            ClearActionBarItems();
            CreateActionBarItems();
        }

        public virtual void SetRowSelected(int visibleIndex)
        {
            MoveFocusedRow(visibleIndex);
        }

        /// <summary>
        /// Clears the selection, then selects and focuses only the given row.
        /// </summary>
        protected internal virtual void SetRowSelectedByRowHandle(int rowHandle)
        {
            GridControl.UnselectAll();
            GridControl.SelectItem(rowHandle);
            GridView.FocusedRowHandle = rowHandle;
        }

        /// <summary>
        /// Exactly one selected attachable row shows its attachments. Zero or several show a count
        /// label instead.
        /// </summary>
        private void SetAttachmentTabSource()
        {
            var items = SelectedRows.OfType<IAttachable>();
            var count = items.Count();
            if (count == 1)
                AttachmentTabControl.SetGridContent(items.First());
            else
                AttachmentTabControl.SetInfoLabel(count);
        }

        public void UnsubscribeDropEvents()
        {
        }

        public void SubscribeDropEvents()
        {
        }

        protected virtual void SetDetailView(DependencyObject view, UiDataGrid detailGrid)
        {
        }

        public abstract int[] GetSelectedRowHandles();

        /// <summary>
        /// Clears the columns and both summary collections and applies the filter of the template's
        /// default view. It then rebuilds the columns from the given view.
        /// </summary>
        protected override void SetDefaultView(UiGridView defaultView)
        {
            GridControl.Columns.Clear();
            GridControl.GroupSummary.Clear();
            GridControl.TotalSummary.Clear();
            GridControl.FilterString = UiDataGridTemplate.DefaultView.GridFilter;
            var uiColumns = defaultView.Columns.Cast<Column>();
            CreateColumns(uiColumns);
        }

        /// <summary>
        /// Captures the grid's columns into the view in visible order, with the current filter when
        /// requested. Because SetColumnProperties returns the shared template column objects, the
        /// view and the template hold the same Column instances.
        /// </summary>
        public override bool AddSubView(bool saveFilters, UiGridView uiGridView)
        {
            if (!IsSortOptimal()) return false;
            
            uiGridView.Columns.Clear();
            foreach (var gridColumn in Columns.OfType<GridColumnEx>().OrderBy(c => c.VisibleIndex))
            {
                var uiColumn = SetColumnProperties(gridColumn);
                if (saveFilters)
                    uiGridView.GridFilter = GridControl.FilterString;
                uiGridView.Columns.Add(uiColumn);
            }

            return true;
        }

        public abstract IList GetAllFilteredAndSortedRows();

        /// <summary>
        /// New, unsaved objects are only taken out of the list. Saved ones are deleted from the
        /// database and removed from the list only when the delete succeeds, with every result
        /// collected.
        /// </summary>
        protected void DeleteItem(IList items, DbObject dbObject, Result result)
        {
            if (dbObject.IsNew)
            {
                if (items != null) items.Remove(dbObject);
            }
            else
            {
                var deleteResult = dbObject.Delete();
                result.Append(deleteResult);
                if (deleteResult.Succeed && items != null)
                    items.Remove(dbObject);
            }
        }

        /// <summary>
        /// The drag and mouse events of the interface forward to this control's own routed events.
        /// </summary>
        event DragEventHandler IPropertyDropalbeControl.Drop
        {
            add => Drop += value;
            remove => Drop -= value;
        }

        event DragEventHandler IPropertyDropalbeControl.DragOver
        {
            add => DragOver += value;
            remove => DragOver -= value;
        }

        event DragEventHandler IPropertyDropalbeControl.DragLeave
        {
            add => DragLeave += value;
            remove => DragLeave -= value;
        }

        event DragEventHandler IPropertyDropalbeControl.DragEnter
        {
            add => DragEnter += value;
            remove => DragEnter -= value;
        }

        event MouseButtonEventHandler IPropertyDropalbeControl.MouseUp
        {
            add => MouseUp += value;
            remove => MouseUp -= value;
        }
    }
}
