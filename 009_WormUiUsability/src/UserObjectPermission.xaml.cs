/*
 * Shows one object-permission row for each entry of Permissions.Definitions for the user in
 * DataContext, and lets a column menu set, clear or invert values in that column. Grid enabling is
 * recomputed on every Loaded, and the grid is disabled when any of the user's roles is a system
 * role. The item source and the menu handler are attached only on the first load, guarded by
 * _loaded. Opening a column menu records the column's field name, and a menu command then passes
 * that name to SetPermissionsRights and clears it.
 */
using DevExpress.Data;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Worm.Authentication;
using Worm.Ui.Core;

namespace Worm.Ui.Usability
{
    /// <summary>
    ///     Логика взаимодействия для UserObjectPermission.xaml
    /// </summary>
    public partial class UserObjectPermission : ObjectPermissions
    {
        /// <summary>
        /// Set when a column menu opens and reset to empty after a command uses it; it stays set if
        /// the menu closes without a command.
        /// </summary>
        private string _currentColumn;
        private bool _loaded;
        private bool _isItemsEnabled;

        public UserObjectPermission()
        {
            InitializeComponent();

            Loaded += OnLoaded;
        }

        public ILorvirixUser User => DataContext as ILorvirixUser;

        /// <summary>
        /// The query is deferred, so each enumeration creates new items, with each definition's key
        /// as Permission and its value as Name.
        /// </summary>
        public IEnumerable<UserObjectPermissionItem> ObjectPermissions
        {
            get
            {
                return from def in Permissions.Definitions
                       select new UserObjectPermissionItem(User)
                       {
                           Name = def.Value,
                           Permission = def.Key
                       };
            }
        }

        public override bool IsReadOnly
        {
            get => !mainGrid.IsEnabled;
            set => mainGrid.IsEnabled = !value;
        }
        public bool IsItemsEnabled
        {
            get => _isItemsEnabled;
            set
            {
                _isItemsEnabled = value;
                OnPropertyChanged("IsItemsEnabled");
            }
        }
        public IEnumerable ItemsSource
        {
            get { return grcObjectPerm.ItemsSource as IEnumerable; }
            set { grcObjectPerm.ItemsSource = value; }
        }

        private void TvObjectPermOnShowGridMenu(object sender, GridMenuEventArgs e)
        {
            if (e.MenuType != GridMenuType.Column)
                return;

            _currentColumn = e.MenuInfo.Column.FieldName;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {            
            // DataContext must already be an ILorvirixUser here, since User is used without a null
            // check.
            grcObjectPerm.IsEnabled = !User.UserRoles.Any(ur => ur.Role.IsSystem);
            grcObjectPerm.RefreshData();
            // Loaded can fire more than once, and this guard keeps ShowGridMenu from being
            // subscribed twice and the item source from being replaced.
            if (_loaded)
                return;

            grcObjectPerm.ItemsSource = ObjectPermissions;
            tvObjectPerm.ShowGridMenu += TvObjectPermOnShowGridMenu;
            _loaded = true;
        }

        /// <summary>
        /// true comes from the all items, false from the nothing items, and null from the reverse
        /// item.
        /// </summary>
        private void ChangeRowsPermission(bool? newValue)
        {
            SetPermissionsRights(tvObjectPerm, _currentColumn, newValue);
            _currentColumn = "";
        }

        private void CbAll_OnItemClick(object sender, ItemClickEventArgs e)
        {
            ChangeRowsPermission(true);
        }

        private void CbNothig_OnItemClick(object sender, ItemClickEventArgs e)
        {
            ChangeRowsPermission(false);
        }

        private void CbRevers_OnItemClick(object sender, ItemClickEventArgs e)
        {
            ChangeRowsPermission(null);
        }

        /// <summary>
        /// The row items pass the same values as the column items and also act on _currentColumn.
        /// </summary>
        private void CbAllRow_OnItemClick(object sender, ItemClickEventArgs e)
        {
            ChangeRowsPermission(true);
        }

        private void CbNothigRow_OnItemClick(object sender, ItemClickEventArgs e)
        {
            ChangeRowsPermission(false);
        }
    }
}
