/*
 * Backs a selection window that shows one or more item collections in a lookup grid and reports
 * the chosen rows, together with UserItem, a row model that labels a user, a role or a global
 * default entry and tells whether a saved view template exists for it. The constructor puts its
 * input into MultiItemsSource, keyed by element type, and picks the first type. It then builds a
 * UiDataGridTableLookup, either directly for data views or through SetupGrid from that type's list
 * view. Picking a row calls OnItemChoosen, which raises ElementChoosed with the focused item or
 * the selection, and OnCloseItemChoosen also closes the window when that succeeds. Succeed becomes
 * false whenever the constructor stops early.
 */
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Worm.Authentication;
using Worm.Ui.Core;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Forms
{
    public class UserItem
    {
        /// <summary>
        /// Keeps the checked state given at construction next to IsChecked, which starts with the
        /// same value.
        /// </summary>
        public bool IsCheckedOrginal;
        public int? UserId { get; set; }
        public int? RoleId { get; set; }
        public bool IsChecked { get; set; }
        public bool IsGlobal { get; set; }
        public bool IsModified { get; set; }
        public bool HasContext
        {
            get
            {
                // Global entries return before any lookup, which matters because the global
                // constructor leaves UiContainer null and reading ObjectName would throw.
                if (IsGlobal)
                    return false;
                string name = UiContainer.ObjectName;
                UserView ut = null;
                // The user's template is searched first, and the role's template is only a
                // fallback when there is no user id or no user template.
                if (UserId.HasValue)
                    ut = UserView.GetUserTemplate(UserId.Value, ViewName, name);
                if (ut == null && RoleId.HasValue)
                    ut = UserView.GetRoleTemplate(RoleId.Value, ViewName, name);
                return ut != null;
            }
        }
        public string ViewName { get; set; }
        public UiContainer UiContainer { get; set; }
        public UserItem(int? userId, int? roleId, bool isChecked, string viewName, UiContainer container)
        {
            UserId = userId;
            IsCheckedOrginal = isChecked;
            IsChecked = isChecked;
            IsGlobal = false;
            RoleId = roleId;
            ViewName = viewName;
            UiContainer = container;
        }
        public UserItem(bool isGlobal)
        {
            // The global entry carries DbObject.ZeroId instead of null, so UserId.HasValue is true
            // for it.
            UserId = DbObject.ZeroId;
            IsChecked = false;
            IsGlobal = isGlobal;
        }
        /// <summary>
        /// The concrete user type comes from the current session user, and the object is fetched
        /// again on every read of this property.
        /// </summary>
        public IUser User { get { return UserId.HasValue ? (IUser)UiHelper.GetDbObject(Session.Current.User.GetType(), UserId.Value) : null; } }
        public Role Role { get { return DbObject<Role>.Get(RoleId); } }
        public string Name
        {
            get
            {
                // The login name comes first, then the role name; a global entry or an id that
                // resolves to nothing yields an empty string.
                if (!IsGlobal)
                {
                    if (User != null)
                        return User.LoginName;
                    if (Role != null)
                        return Role.Name;
                }
                return "";
            }
        }
        public FontWeight IsBold
        {
            get
            {
                if (!IsGlobal)
                    return FontWeights.Normal;
                return FontWeights.Bold;
            }
        }
        public string Type
        {
            get
            {
                if (!IsGlobal)
                {
                    // Users in the system role get a separate label from ordinary users, and the
                    // global entry gets the default-view label.
                    if (User != null)
                        return User.IsInSystemRole ? "Administrator:" : "Użytkownik:";
                    if (Role != null)
                        return "Rola:";
                    return "";
                }
                return "Zapis widoku domyślnego";
            }
        }
        public string ContextText
        {
            // Items with a stored user or role template are marked "(*)".
            get { return !HasContext ? "" : "(*)"; }
        }
    }
    public partial class UiChooseWindow : UiBaseWindow
    {
        private readonly UiDataGridControlBase _ownerGrid;
        private readonly bool _multiChoose;
        internal UiDataGridTableLookup DataGrid;

        public event UiChoosenFormEventHandler ElementChoosed;
        public bool Succeed = true;
        IEnumerable<KeyValuePair<Type, string>> _itemTypes;
        Type _itemType;
        public UiChooseWindow(Window owner, System.Collections.IEnumerable collection, UiDataGridControlBase ownerGrid = null, bool multiChoose = false,
            UiDataGrid gridTemplate = null)
            : base("UiChooseWindow", owner)
        {
            _ownerGrid = ownerGrid;
            _multiChoose = multiChoose;

            var type = UiHelper.GetGenericObjectType(collection);


            // A command dictionary is loaded into one collection per type; any other collection
            // becomes a single entry, so a plain list of one element type gives one key mapped to
            // that list.
            MultiItemsSource = (collection as Dictionary<Type, IDbObjectCommand>)
                ?.ToDictionary(t => t.Key, t => t.Value.Load() as System.Collections.IEnumerable) ??
                               new Dictionary<Type, System.Collections.IEnumerable>() { { type, collection } };

            var keys = MultiItemsSource.Keys;
            _itemTypes = UiHelper.ResolveNames(keys);
            _itemType = keys.FirstOrDefault();
            ItemsSource = MultiItemsSource[_itemType];
            // Data views skip the type's list view and use gridTemplate or a new UiDataGrid; an
            // empty one shows a message and returns before InitializeComponent.
            if (type == typeof(System.Data.DataRowView) || collection is System.Data.DataView)
            {
                var item = ItemsSource.GetEnumerator();
                item.Reset();
                if (!item.MoveNext())
                {
                    UiMessageBox.Show($"Lista nie zawiera elementów do wyświetlenia.", "Brak elementów", MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                    Succeed = false;
                    return;
                }
                DataGrid = new UiDataGridTableLookup(gridTemplate ?? new UiDataGrid(), ItemsSource);
            }
            else
            {
                // SetupGrid returns true when it could not build the grid.
                if (SetupGrid(ItemType, ItemsSource))
                {
                    Succeed = false;
                    return;
                }
            }
            // The grid is wired and built before InitializeComponent, then added to row 1 in code,
            // since mainGrid only exists after InitializeComponent has run.
            DataGrid.SetChooseActions(() => OnItemChoosen(), OnCloseItemChoosen);
            DataGrid.CreateContent();
            DataGrid.MultiChoose = multiChoose;
            InitializeComponent();

            System.Windows.Controls.Grid.SetRow(DataGrid, 1);
            mainGrid.Children.Add(DataGrid);
        }

        /// <summary>
        /// Finds the type's lookup or list container, uses its first UiDataGrid with inline editing
        /// turned off, and sets the window title from the container's text; it returns true on any
        /// failure.
        /// </summary>
        bool SetupGrid(Type itemType, System.Collections.IEnumerable itemsSource)
        {
            var uiCont = UserView.GetLookupOrList(itemType);
            if (uiCont == null)
            {
                UiMessageBox.Show($"Nie znaleziono widoku listy dla typu '{itemType.FullName}'.", "Błąd", MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                Succeed = false;
                return true;
            }
            var r = uiCont.GetResult();
            if (r.Fail)
            {
                Log.Add(r);
                return true;
            }
            Title = $"Wybierz z '{uiCont.Text}'";
            var grid = uiCont.Items.FirstOrDefault(i => i is UiDataGrid) as UiDataGrid;
            if (grid == null)
                return true;
            grid.EditInline = false;
            // The first call creates the lookup with _ownerGrid, and later calls from the ItemType
            // setter reuse it, swapping template and source and rebuilding columns.
            if (DataGrid == null)
                DataGrid = new UiDataGridTableLookup(grid, itemsSource, _ownerGrid);
            else
            {
                DataGrid.UiGridTemplate = grid;
                DataGrid.SetItemSource(itemsSource);
                DataGrid.Columns.Clear();
                DataGrid.LoadColumns();
            }
            return false;
        }
        /// <summary>
        /// A null ItemTypes gives false, because a lifted comparison with null is false.
        /// </summary>
        public bool HasManySourceType => ItemTypes?.Count() > 1;

        public IEnumerable<KeyValuePair<Type, string>> ItemTypes
        {
            get
            {
                return _itemTypes;
            }
            set
            {
                if (Equals(value, _itemTypes)) return;
                _itemTypes = value;
                OnPropertyChanged(nameof(ItemTypes));
                OnPropertyChanged(nameof(HasManySourceType));
            }
        }
        public Type ItemType
        {
            get
            {
                return _itemType;
            }
            set
            {
                // The value must be a key of MultiItemsSource or the indexer throws, and this
                // setter raises no PropertyChanged.
                if (value == _itemType) return;
                _itemType = value;
                ItemsSource = MultiItemsSource[_itemType];
                SetupGrid(_itemType, ItemsSource);
            }
        }
        public Dictionary<Type, System.Collections.IEnumerable> MultiItemsSource { get; set; }
        public System.Collections.IEnumerable ItemsSource { get; set; }
        public void SelectRows(IEnumerable<int> selectedIdx)
        {
            // The selection is cleared, then each handle is selected, so focus ends on the last
            // one: for [2, 5] rows 2 and 5 are selected and 5 is focused.
            DataGrid.GridControl.UnselectAll();
            foreach (var sel in selectedIdx)
            {
                DataGrid.GridControl.SelectItem(sel);
                DataGrid.TableView.FocusedRowHandle = sel;
            }
        }
        private void OnCloseItemChoosen()
        {
            if (OnItemChoosen())
                Dispatcher.BeginInvoke(new Action(Close), DispatcherPriority.Send);
        }
        private bool OnItemChoosen()
        {
            // Multi mode reports the whole selection, while single mode reports the row at the
            // focused handle.
            if (_multiChoose)
            {
                var items = DataGrid.GridControl.SelectedItems;
                if (items.Count > 0)
                {
                    // With no subscriber but an owner grid the method returns false, which keeps
                    // the window open; with neither it still returns true.
                    if (ElementChoosed != null)
                        ElementChoosed(this, items);
                    else if (_ownerGrid != null)
                        return false;
                    return true;
                }
                return false;
            }
            else
            {
                var handle = DataGrid.GridView.FocusedRowHandle;
                var item = DataGrid.GetRow(handle);
                if (item == null)
                    return false;
                if (ElementChoosed != null)
                    ElementChoosed(this, item);
                else if (_ownerGrid != null)
                    return false;
                return true;
            }
        }
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (e.Key == Key.Escape)
                Close();
        }
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // The null check covers constructors that returned before DataGrid was created.
            DataGrid?.Dispose();
        }
    }
}
