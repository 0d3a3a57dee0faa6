/*
 * Builds and hosts an editable navigation menu. NavigationGroup.LoadWithoutSystem supplies the
 * groups, and they are flattened into one list in which each group is followed by its children.
 * When the control loads, that list is handed to menuPerm together with the refresh callback, a
 * reload action and a factory for new groups. Connect does nothing, so all setup waits for the
 * Loaded event.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Worm.Ui.Core;

namespace Worm.Ui.Usability
{
    /// <summary>
    /// Логика взаимодействия для NavigationItems.xaml
    /// </summary>
    public partial class NavigationItems : ICustomControl
    {
        public NavigationItems()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        public string Caption => null;
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// The list is flat, with each group first and then its children ordered by Priority. For
        /// example, group A with children of priority 2 and 1 yields [A, child(1), child(2)]. Every
        /// call reloads the groups and builds new MenuItem objects.
        /// </summary>
        private static List<MenuItem> GetTemplatePermissions()
        {
            return NavigationGroup
                   .LoadWithoutSystem()
                   .SelectMany(g => new[] { new MenuItem(g) }
                                   .Concat(
                                    g.Children
                                     .OrderBy(c => c.Priority)
                                     .Select(c => new MenuItem(c))))
                   .ToList();
        }

        #region Impliment IUiCustomControl

        public void Connect(object obj, UiCustomControl uiCustomControl)
        { }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // The reload lambda replaces ItemsSource with a freshly loaded list rather than
            // reusing the initial one.
            menuPerm.Init(GetTemplatePermissions(), OnRefresh, () =>
            {
                menuPerm.ItemsSource = GetTemplatePermissions();
            }, CreateNewGroup);
        }

        /// <summary>
        /// The new group carries only its Name and is not saved here.
        /// </summary>
        private MenuItem CreateNewGroup(string name)
        {
            var group = new NavigationGroup { Name = name };
            return new MenuItem(group);
        }

        public event UiCustomControlEventArgs Refresh;

        /// <summary>
        /// With no subscribers, the null-conditional call does nothing.
        /// </summary>
        public void OnRefresh()
        {
            Refresh?.Invoke();
        }

        #endregion Impliment IUiCustomControl
    }
}
