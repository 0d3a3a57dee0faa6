/*
 * Builds a flat list of menu permission items for the role in DataContext and hands it to menuPerm
 * when the control loads. Each non-system navigation group yields a group item followed by its
 * children, ordered by Priority, and each child gets that group item as its Group. menuPerm.Init
 * also receives this control's refresh callback, a delegate that rebuilds the list into
 * menuPerm.ItemsSource, and a factory for new named groups. IsReadOnly works by disabling the main
 * grid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Worm.Authentication;
using Worm.Ui.Core;
namespace Worm.Ui.Usability
{
    /// <summary>
    ///     Логика взаимодействия для RoleMenuPermission.xaml
    /// </summary>
    public partial class RoleMenuPermission : ICustomControl
    {        
        public RoleMenuPermission()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Null when DataContext is not a Role, and every item built below receives that value as
        /// it stands.
        /// </summary>
        public Role Role => DataContext as Role;

        private List<RoleMenuPermissionItem> GetTemplatePermissions()
        {
            return TemplatePermissions().ToList();
        }

        /// <summary>
        /// Lazy iterator in group-then-children order; for example, a group whose children have
        /// priorities 3 and 1 yields the group, then child 1, then child 3.
        /// </summary>
        private IEnumerable<RoleMenuPermissionItem> TemplatePermissions()
        {
            foreach (var navGroup in NavigationGroup.LoadWithoutSystem())
            {
                // Materialised once so the group's constructor and the loop below see the same
                // child instances; enumerating Children twice would create new objects whose Group
                // is never set.
                var childPermissions = Children(navGroup).ToArray();
                var group = new RoleMenuPermissionItem(Role, navGroup, childPermissions);
                yield return group;
                foreach (var childPermission in childPermissions)
                {
                    childPermission.Group = group;
                    yield return childPermission;
                }
            }
        }

        private IEnumerable<RoleMenuPermissionItem> Children(NavigationGroup navGroup)
        {
            return
                navGroup.Children.OrderBy(nv => nv.Priority)
                    .Select(childItem => new RoleMenuPermissionItem(Role, childItem));
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // The reload delegate calls GetTemplatePermissions afresh, so each reload creates new
            // item objects rather than reusing the first list.
            menuPerm.Init(GetTemplatePermissions(), OnRefresh, () => menuPerm.ItemsSource = GetTemplatePermissions(), CreateNewGroup);
        }

        private RoleMenuPermissionItem CreateNewGroup(string name)
        {
            // The new item wraps a fresh NavigationGroup that carries only the given name and has
            // no children added here.
            return new RoleMenuPermissionItem(Role, new NavigationGroup { Name = name });
        }

        public void Connect(object obj, UiCustomControl uiCustomControl)
        {
        }

        public event UiCustomControlEventArgs Refresh;

        public void OnRefresh()
        {
            Refresh?.Invoke();
        }

        public string Caption => null;

        public bool IsReadOnly
        {
            get => !mainGrid.IsEnabled;
            set => mainGrid.IsEnabled = !value;
        }
    }
}
