/*
 * Shows the menu as a two-level tree of groups and their items in a DevExpress tree list. The host
 * must call Init first, because the stored callbacks are invoked without null checks. In normal
 * mode users set access rights on rows, either through the row's combo box or through context-menu
 * actions that change every selected row. In edit mode users reorder items by drag and drop and
 * add or remove groups and report items. Removals are only queued and a dirty flag is set. Leaving
 * edit mode restores the context-menu customizations captured when edit mode was entered, so edit
 * mode must be switched on before it is switched off. If anything changed, the user is then asked
 * to confirm a save that writes the new layout to the database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Transactions;
using System.Windows;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Worm.Authentication;
using Worm.Ui.Core;
using Worm.Ui.Wpf;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.UiControls;
using Worm.Ui.Wpf.Views;

namespace Worm.Ui.Usability
{
    public partial class MenuPermission : INotifyPropertyChanged
    {
        /// <summary>
        /// Read only by OnLoaded; when true, the parent/key field setup and the initial node
        /// expansion are skipped.
        /// </summary>
        public static readonly DependencyProperty DisableEditProperty =
            DependencyProperty.Register("DisableEdit", typeof(bool), typeof(MenuPermission), new PropertyMetadata(false));
        /// <summary>
        /// Feeds ShowPermissionColumn and gates opening a form from a row: that works only while
        /// this is true and edit mode is off.
        /// </summary>
        public static readonly DependencyProperty DisablePermissionProperty =
            DependencyProperty.Register("DisablePermission", typeof(bool), typeof(MenuPermission), new PropertyMetadata(false));

        /// <summary>
        /// Set by Init. RefreshAction runs after any rights change, SetItemsourceAction runs at the
        /// end of every SaveChanges call whatever the answer, and CreateItemAction builds the row
        /// for a new group name.
        /// </summary>
        public Action RefreshAction;
        public Action SetItemsourceAction;
        public Func<string, MenuPermissionItem> CreateItemAction;
        /// <summary>
        /// Names removed during edit mode; the matching records are deleted only if the save is
        /// confirmed, and both lists are cleared either way.
        /// </summary>
        private readonly List<string> _removedGroupsNames = new List<string>();
        private readonly List<string> _removedViewsNames = new List<string>();

        /// <summary>
        /// Set by a drop, an added group or a removal, and reset on entering edit mode; it decides
        /// whether leaving edit mode calls SaveChanges.
        /// </summary>
        private bool _isChanged;

        /// <summary>
        /// Holds the row context-menu customizations while edit mode has them cleared, so they can
        /// be put back on leaving.
        /// </summary>
        private IBarManagerControllerAction[] _menuCustomizations;
        private bool _editMode;

        public MenuPermission()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (DisableEdit)
                return;

            // Linking ParentId to Id makes the view build the group/item hierarchy from the flat
            // list.
            tvTempPerm.ParentFieldName = nameof(MenuPermissionItem.ParentId);
            tvTempPerm.KeyFieldName = nameof(MenuPermissionItem.Id);
            tvTempPerm.ExpandAllNodes();
        }

        public void Init(IList itemSource, Action onRefresh, Action setItemsSource, Func<string, MenuPermissionItem> createItem)
        {
            ItemsSource = itemSource;
            RefreshAction = onRefresh;
            SetItemsourceAction = setItemsSource;
            CreateItemAction = createItem;
        }

        /// <summary>
        /// Maps each of the three access rights to its display label; a new instance is built on
        /// every read.
        /// </summary>
        public static Dictionary<AccessRights, string> Dictionary => new Dictionary<AccessRights, string>
        {
            {AccessRights.Read, "Odczyt"},
            {AccessRights.All, "Modyfikacja"},
            { AccessRights.None, "Brak"}
        };

        public bool DisablePermission
        {
            get => (bool)GetValue(DisablePermissionProperty);
            set => SetValue(DisablePermissionProperty, value);
        }

        public bool DisableEdit
        {
            get => (bool)GetValue(DisableEditProperty);
            set => SetValue(DisableEditProperty, value);
        }

        public IList ItemsSource
        {
            get => grcTempPerm.ItemsSource as IList;
            set
            {
                // Expanding after every assignment shows freshly loaded data fully open, including
                // after SaveChanges reloads it.
                grcTempPerm.ItemsSource = value;
                tvTempPerm.ExpandAllNodes();
            }
        }

        public bool AllowRemove
        {
            get
            {
                // Removal is offered only in edit mode, and only for a focused MenuItem that is a
                // group or a report; TvTempPerm_OnSelectionChanged re-raises this property so
                // bindings re-read it.
                if (!EditMode)
                    return false;

                var item = GetPermissionItem() as MenuItem;
                return item != null && (item.Type == TemplateType.Group || item.IsReport);
            }

        }

        public bool EditMode
        {
            get => _editMode;
            set
            {
                _editMode = value;

                if (_editMode)
                {
                    SubscribeDropEvents();
                    // Blanking the field name detaches the rights column from Right while the tree
                    // is being restructured.
                    gccRight.FieldName = string.Empty;
                    _isChanged = false;
                    // The rights actions are taken out of the context menu while editing, so
                    // permissions can't be changed in this mode.
                    _menuCustomizations = tvTempPerm.RowCellMenuCustomizations.ToArray();
                    tvTempPerm.RowCellMenuCustomizations.Clear();
                }
                else
                {
                    UnsubscribeDropEvents();
                    gccRight.FieldName = nameof(MenuPermissionItem.Right);
                    // Nothing is written unless a drop, an add or a removal happened; SaveChanges
                    // still asks for confirmation.
                    if (_isChanged)
                    {
                        SaveChanges();
                    }

                    tvTempPerm.RowCellMenuCustomizations.Clear();
                    _menuCustomizations.ForEach(tvTempPerm.RowCellMenuCustomizations.Add);
                }

                // ShowPermissionColumn is derived from EditMode, so both must be raised for
                // bindings to update.
                OnPropertyChanged(nameof(EditMode));
                OnPropertyChanged(nameof(ShowPermissionColumn));

                // Cell navigation in edit mode, row navigation otherwise.
                tvTempPerm.NavigationStyle = _editMode
                    ? DevExpress.Xpf.Grid.GridViewNavigationStyle.Cell
                    : DevExpress.Xpf.Grid.GridViewNavigationStyle.Row;
            }
        }

        public bool ShowPermissionColumn => !DisablePermission && !EditMode;

        private void PopupBaseEdit_OnPopupClosing(object sender, ClosePopupEventArgs e)
        {
            var comboBox = (ComboBoxEdit)sender;
            // Rights are written only when the popup closes normally; a cancelled popup leaves the
            // item unchanged.
            if (((GridCellData)comboBox.DataContext).RowData.Row is MenuPermissionItem item && e.CloseMode == PopupCloseMode.Normal)
            {
                item.Right = (AccessRights)e.EditValue;
            }
        }

        private void BaseEdit_OnEditValueChanging(object sender, EditValueChangingEventArgs e)
        {
            var comboBox = (ComboBoxEdit)sender;
            if (((GridCellData)comboBox.DataContext).RowData.Row is MenuPermissionItem item)
            {
                // The row item handles the pending edit value itself.
                item.OnEditValueChanging(e);
            }
        }

        private void BaseEdit_OnEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            RefreshAction();
        }

        private void ChangeRowsPermission(AccessRights rights)
        {
            // Applies to every selected row, not only the focused one, then refreshes once.
            foreach (var item in grcTempPerm.SelectedItems.OfType<MenuPermissionItem>())
            {
                item.Right = rights;
            }

            RefreshAction();
        }

        private void SubscribeDropEvents()
        {
            // Handlers are attached only in edit mode, and UnsubscribeDropEvents detaches them, so
            // dragging is possible only while editing.
            tvTempPerm.AllowDragDrop = true;
            tvTempPerm.DragRecordOver += TreeListViewDragRecordOver;
            tvTempPerm.DropRecord += TreeListViewDropRecord;
        }

        private void UnsubscribeDropEvents()
        {
            tvTempPerm.AllowDragDrop = false;
            tvTempPerm.DragRecordOver -= TreeListViewDragRecordOver;
            tvTempPerm.DropRecord -= TreeListViewDropRecord;
        }

        private void TreeListViewDragRecordOver(object sender, DragRecordOverEventArgs e)
        {
            var dragData = (RecordDragDropData)e.Data.GetData(typeof(RecordDragDropData));
            if (dragData == null)
            {
                return;
            }

            var targetItem = (MenuPermissionItem)e.TargetRecord;



            var allowDrop = false;
            var draggedItems = dragData.Records.Cast<MenuPermissionItem>();
            // Only items may be dragged. Before/After needs an item as target, which reorders
            // within a group; Inside needs a group as target, which moves items into it. For
            // example, two items dropped inside a group give Move, while dragging any group gives
            // None.
            switch (e.DropPosition)
            {
                case DropPosition.Before:
                case DropPosition.After:
                    allowDrop = targetItem.Type == TemplateType.Item &&
                                draggedItems.All(m => m.Type == TemplateType.Item);
                    break;
                case DropPosition.Inside:
                    allowDrop = targetItem.Type == TemplateType.Group &&
                                draggedItems.All(m => m.Type == TemplateType.Item);
                    break;
                default:
                    allowDrop = false;
                    break;
            }


            // Handled is always set so the None effect rejects the drop instead of the default
            // handling.
            e.Handled = true;
            e.Effects = allowDrop ? DragDropEffects.Move : DragDropEffects.None;
        }

        private void TreeListViewDropRecord(object sender, DropRecordEventArgs e)
        {
            var dragData = (RecordDragDropData)e.Data.GetData(typeof(RecordDragDropData));
            if (dragData == null)
            {
                return;
            }

            // The drop is not marked handled, so the view performs the move itself; this only
            // records that the tree changed.
            _isChanged = true;
        }

        private void SaveChanges()
        {
            // On No, the queued removals and tree edits are discarded, because the reload below
            // rebuilds the tree from the source.
            if (UiMessageBox.Show("Czy chcesz zapisać zmiany w menu?", "Czy zapisać?",
                    MessageBoxButton.YesNo, MessageBoxImage.Question, null, true) == MessageBoxResult.Yes)
            {
                // Deletions run one by one as they are reached, before the remaining objects are
                // collected and saved.
                foreach (var groupName in _removedGroupsNames)
                {
                    NavigationGroup.Get(groupName)?.Delete();
                }
                foreach (var viewName in _removedViewsNames)
                {
                    DbObject<UserView>.Where(v => v.ViewName == viewName).Delete();
                    
                }

                var transactionGroup = new List<IDbObject>();
                // Each top-level node is a group whose priority is its index. For example, moving
                // C above A and B gives C=0, A=1, B=2, so all three are saved. An unchanged
                // existing group is skipped.
                for (int i = 0; i < tvTempPerm.Nodes.Count; i++)
                {
                    var groupNode = tvTempPerm.Nodes[i];

                    // A group added in edit mode has no stored record yet, so it is created here
                    // by name.
                    var group = NavigationGroup.GetOrCreate(((MenuPermissionItem)groupNode.Content).Name);
                    if (group.IsNew || group.Priority != i)
                    {
                        group.Priority = i;
                        transactionGroup.Add(group);
                    }
                    
                    // Every item is re-saved with its position as priority and its current group,
                    // whether it moved or not.
                    for (int j = 0; j < groupNode.Nodes.Count; j++)
                    {
                        var item = NavigationItem.Get(((MenuPermissionItem)groupNode.Nodes[j].Content).Id);
                        item.Priority = j;
                        item.Group = group;
                        // Views with a container get the group name as category and are
                        // reserialized, so stored content follows the move; views without one are
                        // skipped.
                        foreach (var view in item.UserViews)
                        {
                            var ui = view.Container;
                            if (ui is null)
                                continue;

                            ui.Category = group.Name;
                            view.Content = TemplateProvider.SerializeContainer(ui);
                            transactionGroup.Add(view);
                        }
                        transactionGroup.Add(item);
                    }
                }

                var result = new Result();
                foreach (var dbObject in transactionGroup)
                {
                    // Each save's result is added into one Result, shown together after the loop.
                    result += dbObject.Save();
                }

                UiResultWindow.Show(result);
                // Caches are cleared before the window host reloads so the new menu layout is read
                // back.
                NavigationGroup.ClearCache();
                NavigationItem.ClearCache();
                UserView.ClearCache();
                WindowHost.Instance?.ReloadWindowHost();
            }
            // Runs whatever the answer, so a declined save also discards the pending removals and
            // reloads the original tree.
            _removedGroupsNames.Clear();
            _removedViewsNames.Clear();
            SetItemsourceAction();
        }

        private void CbReadRow_OnItemClick(object sender, ItemClickEventArgs e)
        {
            ChangeRowsPermission(AccessRights.Read);
        }

        private void CbAllRow_OnItemClick(object sender, ItemClickEventArgs e)
        {
            ChangeRowsPermission(AccessRights.All);
        }

        private void CbNothigRow_OnItemClick(object sender, ItemClickEventArgs e)
        {
            ChangeRowsPermission(AccessRights.None);
        }

        private void BtnAddGroup_OnItemClick(object sender, ItemClickEventArgs e)
        { 
            var dev = new TextEdit(){MinWidth = 150};

            // Cancelling the prompt or entering only whitespace adds nothing.
            if (!WpfProvider.ShowNewItemWindow(dev, "Nowa grupa"))
                return;

            if(string.IsNullOrWhiteSpace(dev.Text))
                return;

            var newGroupName = dev.Text;
            // Names are compared exactly against the top-level nodes only. A new group goes at the
            // end and so receives the highest priority on save.
            if (tvTempPerm.Nodes.Any(n => ((MenuPermissionItem)n.Content).Name == newGroupName))
            {
                UiMessageBox.Show("Grupa o wprowadzonej nazwie już istnieje", "Grupa istnieje",
                    MessageBoxButton.OK, MessageBoxImage.Error, null, false);
                return;
            }
            
            tvTempPerm.Nodes.Add(new TreeListNode(CreateItemAction(newGroupName)));
            _isChanged = true;
        }

        private void BtnRemove_OnItemClick(object sender, ItemClickEventArgs e)
        {
            var node = tvTempPerm.FocusedNode;
            if (node is null)
                return;

            var focusItem = GetPermissionItem();
            // Non-report items can't be removed; only groups and report items go past this point.
            if (focusItem is null || focusItem.Type == TemplateType.Item && (focusItem as MenuItem)?.IsReport == false)
                return;

            if (UiMessageBox.Show($"Czy chcesz usunąć {(focusItem.Type == TemplateType.Group ? "grupę" : "pozycję menu")} '{focusItem.Name}'?",
                    "Czy usunąć?", MessageBoxButton.YesNo, MessageBoxImage.Question, null, true) != MessageBoxResult.Yes)
            {
                return;
            }
            switch (focusItem.Type)
            {
                case TemplateType.Group:
                    // A group that still holds items is refused; its items must be moved out
                    // first.
                    if (node.Nodes.Any())
                    {
                        UiMessageBox.Show("Grupa posiada przypisane pozycje.", "Pozycje", MessageBoxButton.OK, MessageBoxImage.Error, null, false);
                        return;
                    }
                    _removedGroupsNames.Add(focusItem.Name);
                    tvTempPerm.Nodes.Remove(node);
                    break;
                case TemplateType.Item:
                    // The item's view name is queued so that matching UserView records are deleted
                    // on save.
                    node.ParentNode.Nodes.Remove(node);
                    _removedViewsNames.Add(focusItem.ViewName);
                    break;
            }

            _isChanged = true;
        }

        private void BtnEditTree_OnCheckedChanged(object sender, ItemClickEventArgs e)
        {
            EditMode = !EditMode;
        }

        private void BtnOpen_OnCheckedChanged(object sender, ItemClickEventArgs e)
        {
            // Opening is possible only when permissions are disabled and edit mode is off; groups
            // have no form to open.
            if (!DisablePermission || EditMode)
                return;

            var menuPermission = GetPermissionItem();
            if (menuPermission is null || menuPermission.Type == TemplateType.Group)
                return;

            var navigationItem = DbObject<NavigationItem>.Get(menuPermission.Id);
            UiView.OpenFormView(navigationItem, null, false, null, false);
        }

        /// <summary>
        /// Returns null when no node is focused or its content is not a MenuPermissionItem.
        /// </summary>
        private MenuPermissionItem GetPermissionItem() =>  tvTempPerm.FocusedNode?.Content as MenuPermissionItem;

        private void TvTempPerm_OnRowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // A double-click reuses the open-button logic; that handler does not read its event
            // args, so passing null is harmless.
            BtnOpen_OnCheckedChanged(sender, null);
        }

        private void BtnExpandOnClick(object sender, ItemClickEventArgs e)
        {
            tvTempPerm.ExpandAllNodes();
        }

        private void BtnCollapseOnClick(object sender, ItemClickEventArgs e)
        {
            tvTempPerm.CollapseAllNodes();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised for EditMode, ShowPermissionColumn and AllowRemove.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void TvTempPerm_OnSelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            // AllowRemove depends on the focused row, so it is re-raised whenever the selection
            // changes.
            OnPropertyChanged(nameof(AllowRemove));
        }
    }
}
