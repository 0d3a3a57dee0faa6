/*
 * Shows a permission editor row per user for the NavigationItem bound as DataContext, loading all
 * users once and caching them. When the control loads, it registers a save action on the
 * NavigationItem that saves every cached user. It then fills menuPerm with one
 * MenuUserPermissionItem per user and hands menuPerm callbacks to raise Refresh and to rebuild its
 * items. Rebuilt items wrap the same cached user objects, so unsaved edits survive a rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Worm.Authentication;
using Worm.Ui.Core;

namespace Worm.Ui.Usability
{
    /// <summary>
    /// Interaction logic for MenuUserPermissions.xaml
    /// </summary>
    public partial class MenuUserPermission : UserControl, ICustomControl
    {
        /// <summary>
        /// Null until Users is first read; no code here clears it, so later reads reuse the same
        /// user objects.
        /// </summary>
        private Worm.Ui.Core.ILorvirixUser[] _users;

        public MenuUserPermission()
        {
            InitializeComponent();
            this.Loaded += OnLoaded;
        }

        public NavigationItem NavigationItem
        {
            // Null when the DataContext is not a NavigationItem.
            get { return DataContext as NavigationItem; }
        }

        public IEnumerable<ILorvirixUser> Users
        {
            get
            {
                if (_users==null)
                {
                    var session = (ILorvirixUser)AppBase.UserAdapter.CreateObject();
                    // Booleans sort false before true, so descending order puts users in a system
                    // role first, and each group is then ordered by LoginName.
                    _users =
                        session.LoadAll()
                                                  .OrderByDescending(u => u.IsInSystemRole)
                                                  .ThenBy(u => u.LoginName).ToArray();
                    
                }
                return _users;
            }
        }

        private List<MenuUserPermissionItem> GetTemplatePermissions()
        {
            return Users.Select(user => new MenuUserPermissionItem(user,NavigationItem)).ToList();
        }
        private void OnLoaded(Object sender,System.Windows.RoutedEventArgs routedEventArgs)
        {
            // Saving is deferred until the NavigationItem runs this action, and it covers the
            // cached users.
            NavigationItem.SetSaveCustomAction(()=>
                Users.ForEach(r => r.Save())
            );

            menuPerm.ItemsSource = GetTemplatePermissions();
            menuPerm.RefreshAction = OnRefresh;
            menuPerm. SetItemsourceAction = () =>
            {
                menuPerm.ItemsSource = GetTemplatePermissions();
            };
        }

        #region ICustomControl Members

        public void Connect(object obj, UiCustomControl uiCustomControl)
        {
        }

        public event UiCustomControlEventArgs Refresh;

        public void OnRefresh()
        {
            if (Refresh != null) Refresh();
        }

        public string Caption
        {
            get { return null; }
        }

        public bool IsReadOnly
        {
            // Read-only is the inverse of the grid's enabled state, so setting true disables the
            // inputs inside mainGrid.
            get { return !mainGrid.IsEnabled; }
            set { mainGrid.IsEnabled = !value; }
        }

        #endregion
    }
}
