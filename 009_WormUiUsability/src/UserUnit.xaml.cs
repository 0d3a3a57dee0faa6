/*
 * Lists every role whose IsUnit is true as a UserRoleItem for the user in DataContext. On load it
 * hands these items to userRoleUnit together with the user and this control's refresh callback.
 * Refresh is raised through OnRefresh, and IsReadOnly works by disabling the main grid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Worm.Authentication;
using Worm.Ui.Core;
namespace Worm.Ui.Usability
{
    /// <summary>
    ///     Логика взаимодействия для UserUnit.xaml
    /// </summary>
    public partial class UserUnit : ICustomControl
    {
        public UserUnit()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        public ILorvirixUser User => DataContext as ILorvirixUser;

        /// <summary>
        /// Runs on every Loaded, so all three values are reassigned and roles are queried again.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            userRoleUnit.DataContext = User;
            userRoleUnit.OnRefresh = OnRefresh;
            userRoleUnit.ItemsSource = GetRoles();
        }

        private IEnumerable<UserRoleItem> GetRoles()
        {
            // This filter is the inverse of the one in UserRoles, and Select stays deferred until
            // userRoleUnit enumerates it.
            return DbObject<Role>.Where(r => r.IsUnit).Load().Select(role => new UserRoleItem(role, User));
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
