/*
 * Edits one role's object permissions in a DevExpress grid, with one row per entry in
 * Permissions.Definitions. Every row is bound to the Role taken from DataContext. Each Loaded
 * event resets the grid's enabled state, but only the first one binds the rows and subscribes to
 * the grid menu. Opening a column header menu records that column's field name. The menu item
 * handlers then pass true, false or null, together with that column, to SetPermissionsRights.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Worm.Authentication;
using Worm.Ui.Core;
using Worm.Ui.Wpf;
using DevExpress.Data;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;

namespace Worm.Ui.Usability
{
    /// <summary>
    /// Логика взаимодействия для RoleObjectPermission.xaml
    /// </summary>
    public partial class RoleObjectPermission
    {
        /// <summary>
        /// This holds the field name of the column whose header menu was last opened. It is cleared
        /// after every permission change.
        /// </summary>
        private string _currentColumn;
        private bool _loaded;
        private bool _isItemsEnabled;


        public RoleObjectPermission()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        /// <summary>
        /// This is null when DataContext is not a Role.
        /// </summary>
        public Role Role => DataContext as Role;
        public object Data => this;

        /// <summary>
        /// The sequence is deferred, so every enumeration creates new PermissionItem objects. Each
        /// Definitions key becomes Permission and each value becomes Name.
        /// </summary>
        public IEnumerable<PermissionItem> ObjectPermissions =>
            Permissions.Definitions.Select(permission => new PermissionItem(Role)
            {
                Name = permission.Value,
                Permission = permission.Key
            });

        public bool IsItemsEnabled
        {
            get { return _isItemsEnabled; }
            set
            {
                _isItemsEnabled = value;
                OnPropertyChanged("IsItemsEnabled");
            }
        }

        /// <summary>
        /// The mapping is inverted: read-only means mainGrid is disabled.
        /// </summary>
        public override bool IsReadOnly
        {
            get { return !mainGrid.IsEnabled; }
            set { mainGrid.IsEnabled = !value; }
        }

        public System.Collections.IEnumerable ItemsSource
        {
            get { return grcObjectPerm.ItemsSource as System.Collections.IEnumerable; }
            set { grcObjectPerm.ItemsSource = value; }
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // This runs on every Loaded event, so the enabled state follows the current role. For
            // example, a system role or a unit role disables the grid.
            grcObjectPerm.IsEnabled = !Role.IsUnit && !Role.IsSystem;
            grcObjectPerm.RefreshData();

            // This guard keeps ItemsSource from being rebound and stops the menu handler from
            // being subscribed more than once.
            if (_loaded) return;

            grcObjectPerm.ItemsSource = ObjectPermissions;
            tvObjectPerm.ShowGridMenu += TvObjectPermOnShowGridMenu;
            _loaded = true;
        }

        private void TvObjectPermOnShowGridMenu(object sender, GridMenuEventArgs e)
        {
            // Only column menus update the field, so row menus use whatever value it already
            // holds.
            if (e.MenuType != GridMenuType.Column) return;
            _currentColumn = e.MenuInfo.Column.FieldName;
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
            // This passes null, a third state that differs from the true and false used by the
            // other handlers.
            ChangeRowsPermission(null);
        }

        private void CbAllRow_OnItemClick(object sender, ItemClickEventArgs e)
        {
            ChangeRowsPermission(true);
        }

        private void CbNothigRow_OnItemClick(object sender, ItemClickEventArgs e)
        {
            ChangeRowsPermission(false);
        }

        private void ChangeRowsPermission(bool? newValue)
        {

            this.SetPermissionsRights(tvObjectPerm, _currentColumn, newValue);
            // The field is reset so a later call made without opening a column menu passes an
            // empty column, not the previous one.
            _currentColumn = "";
        }
    }
}
