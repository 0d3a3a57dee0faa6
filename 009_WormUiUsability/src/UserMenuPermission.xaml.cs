/*
 * Control for editing a user's menu permissions. It flattens the navigation groups, minus the one
 * named Systemowe, into a list where each group row is followed by its child rows. That list goes
 * to menuPerm together with callbacks that raise Refresh, reload the list and create groups. User
 * is null unless DataContext holds an ILorvirixUser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Worm.Core;
using Worm.Ui.Core;

namespace Worm.Ui.Usability
{
    public partial class UserMenuPermission : UserControl, ICustomControl
    {
        public UserMenuPermission()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        public ILorvirixUser User
        {
            get { return DataContext as ILorvirixUser; }
        }

        private List<UserMenuPermissionItem> GetTemplatePermissions()
        {
            return GetPermissionItems().ToList();
        }

        /// <summary>
        /// Priority here is a position, not the stored value. For example, the second child of the
        /// first group gets Priority 1 and a Group pointing at the first group's row.
        /// </summary>
        private IEnumerable<UserMenuPermissionItem> GetPermissionItems()
        {
            var userGroups =
                DbObject<NavigationGroup>.Where(ni => ni.Type == NavigationGroup.Types.Group)
                                         .Where(ng => ng.Name != "Systemowe")
                                         .OrderBy(nv => nv.Priority)
                                         .AsEnumerable()
                                         .ToArray();
            for (int groupIndex = 0; groupIndex < userGroups.Length; groupIndex++)
            {
                var groupItem = userGroups[groupIndex];
                // Children are materialized first, so the list given to the group row holds the
                // same objects yielded below and receives their Group assignment.
                List<UserMenuPermissionItem> usersItems = Childs(groupItem).ToList();
                var baseItem = new UserMenuPermissionItem(User, groupItem, usersItems) { Priority = groupIndex };
                yield return baseItem;
                for (int itemIndex = 0; itemIndex < usersItems.Count; itemIndex++)
                {
                    var item = usersItems[itemIndex];
                    item.Group = baseItem;
                    item.Priority = itemIndex;
                    yield return item;
                }
            }
        }

        private IEnumerable<UserMenuPermissionItem> Childs(NavigationGroup navGroup)
        {
            return navGroup.Children.OrderBy(nv => nv.Priority)
                           .Select(childItem => new UserMenuPermissionItem(User, childItem));
        }

        void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // The reload callback queries the database again instead of reusing the first list.
            menuPerm.Init(
                GetTemplatePermissions(),
                OnRefresh,
                () => menuPerm.ItemsSource = GetTemplatePermissions(),
                CreateNewGroup);
        }

        /// <summary>
        /// The new group is only wrapped for the current user, not stored here.
        /// </summary>
        private UserMenuPermissionItem CreateNewGroup(string name)
        {
            var ng = new NavigationGroup { Name = name };
            return new UserMenuPermissionItem(User, ng);
        }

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

        /// <summary>
        /// Read-only is the inverse of mainGrid.IsEnabled, which disables every child control.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return !mainGrid.IsEnabled;
            }

            set
            {
                mainGrid.IsEnabled = !value;
            }
        }
    }
}
