/*
 * A user control that lists, in a grid, the users linked to the Role in its DataContext. On the
 * first Loaded event it loads the UserRole records for that role, builds one user object per
 * record through the user table adapter, and loads each by UserId. The result is bound once as a
 * fixed array. IsReadOnly works by enabling or disabling the whole grid.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using Worm.Authentication;
using Worm.Ui.Core;

namespace Worm.Ui.Usability
{
    /// <summary>
    /// Interaction logic for RoleUsers.xaml
    /// </summary>
    public partial class RoleUsers
        : UserControl, ICustomControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Set after the first Loaded so a later Loaded event does not query and rebind again.
        /// </summary>
        private bool _loaded;

        public RoleUsers()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Users reads Role.Id, so the DataContext must hold a Role by the time Loaded fires.
        /// </summary>
        public Role Role => DataContext as Role;

        private void OnLoaded(object sender, System.Windows.RoutedEventArgs routedEventArgs)
        {
            if(_loaded)
                return;
            // ToArray runs the lazy query once, so the grid gets a snapshot rather than
            // re-querying on each enumeration.
            grcUsers.ItemsSource = Users.ToArray();
            _loaded = true;
        }

        private IEnumerable<object> Users
        {
            get
            {
                var userAdapter = Factory.GetTableAdapter(AppBase.UserType);
                // Links whose user fails to load are dropped; three links with one missing user
                // give two rows.
                return DbObject<UserRole>
                    .Where(ur => ur.RoleId == Role.Id)
                    .Load()
                    .Select(userRole => new
                    {
                        userRole,
                        user = userAdapter.CreateObject() as ILorvirixUser
                    })
                    .Select(a => new { a, result = a.user.Load(a.userRole.UserId) })
                    .Where(a => a.result.Succeed)
                    .Select(a => a.a.user);
            }
        }
        #region LorvirixUser Control

        #region Implementation of INotifyPropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Implementation of ICustomControl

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
            get
            {
                // Read-only is the inverse of mainGrid.IsEnabled, and the setter keeps the two in
                // step.
                return !mainGrid.IsEnabled;
            }
            set
            {
                mainGrid.IsEnabled = !value;
            }
        }        
        #endregion

        #endregion
    }
}
