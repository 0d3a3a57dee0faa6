/*
 * Lets the user pick who a view's settings are saved for: a global entry, roles, or users. The
 * choice is shown as a checklist of UserItem entries. LoadRolesAndUsers rebuilds that list from
 * the current user's rights and the all-users checkbox. Each click handler then re-derives whether
 * Save and Delete are enabled from the items' IsChecked and HasContext flags. Save is an empty
 * virtual hook run just before the dialog closes with true. GetUserView and CreateUserView give
 * derived windows a way to find or build the UserView record for a chosen item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Worm.Authentication;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Controls;
using Worm.Ui.Wpf.UiControls;
using Worm.Ui.Wpf.Views;

namespace Worm.Ui.Wpf.Forms
{
    /// <summary>
    /// Interaction logic for SaveViewWindowBase.xaml
    /// </summary>
    public partial class SaveViewWindowBase
    {
        /// <summary>
        /// Built by LoadRolesAndUsers and bound to lstUsers; the checked state of its items drives
        /// both buttons and the delete loop.
        /// </summary>
        protected readonly List<UserItem> _usersAndRoles;
        public UiContainer UiContainer;
        protected readonly string _viewName;
        private UiAnalysisReportControl _reportControl;

        public UiAnalysisReportControl ReportControl
        {
            // Returns null when the window has an Owner or there is no current view. Otherwise it
            // searches the current view's controls on that view's dispatcher thread and caches the
            // first report control. A null result is not cached, so the search repeats on the next
            // call.
            get
            {
                if (Owner != null) return null;
                var uiView = UiView.CurrentView;
                if (uiView == null) return null;
                if (_reportControl != null) return _reportControl;
                _reportControl = (UiAnalysisReportControl) uiView.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Func<UiAnalysisReportControl>(() =>
                    {
                        return uiView.ViewUserControls.OfType<UiAnalysisReportControl>().FirstOrDefault();
                    }));

                return _reportControl;
            }
        }

        public virtual bool ShowDelete
        {
            get { return true; }
        }

        public SaveViewWindowBase(UiContainer container, string viewName)
        {
            InitializeComponent();
            // LoadRolesAndUsers reads chkAllUsers.IsEnabled to decide which entries to list, so
            // this check has to come before the call below.
            if (Session.Current.User.HasAccess(SystemPermission.ManageUsers, AccessRights.Browse))
            {
                chkAllUsers.IsEnabled = true;
            }
            _usersAndRoles = new List<UserItem>();
            UiContainer = container;
            _viewName = viewName;
            LoadRolesAndUsers();
        }

        /// <summary>
        /// Lists entries for three cases. Without the permission, only the current user is listed.
        /// With it and the box unchecked: the global entry, the current user's roles, then the
        /// current user. With it and the box checked: the global entry, every role, then every
        /// user, with only the current user flagged as self.
        /// </summary>
        private void LoadRolesAndUsers()
        {
            _usersAndRoles.Clear();

            if (chkAllUsers.IsEnabled)
            {
                // The global entry carries no user or role id; GetUserView maps it to a UserView
                // with null user and role.
                _usersAndRoles.Add(new UserItem(true)); //global
                if (chkAllUsers.IsChecked == true)
                {
                    //wszystkie role
                    foreach (var role in DbObject<Role>.All().AsEnumerable())
                    {
                        _usersAndRoles.Add(new UserItem(null, role.Id, false, _viewName, UiContainer));
                    }

                    //wszysyscy użytkownicy
                    foreach (IUser user in UiHelper.SelectDbObjects(Session.Current.User.TypeName, null, null, null, null).AsEnumerable())
                    {
                        // The third argument is true only for the entry equal to the session user.
                        _usersAndRoles.Add(new UserItem(user.Id, null, user.Equals(Session.Current.User), _viewName,
                            UiContainer));
                    }
                }
                else
                {
                    //wszystkie role do których należę
                    foreach (var role in Session.Current.User.Roles)
                    {
                        _usersAndRoles.Add(new UserItem(null, role.Id, false, _viewName, UiContainer));
                    }

                    // ja
                    _usersAndRoles.Add(new UserItem(Session.Current.User.Id, null, true, _viewName, UiContainer));
                }
            }
            else
            {
                _usersAndRoles.Add(new UserItem(Session.Current.User.Id, null, true, _viewName, UiContainer));
            }

            //obsługa buttona USUN KONTEKST
            btnDelContext.IsEnabled = _usersAndRoles.Any(ur => ur.IsChecked && ur.HasContext);

            //obsługa buttona ZAPISZ
            btnSave.IsEnabled = _usersAndRoles.Any(ur => ur.IsChecked);

            // The same list instance is reused after Clear, so ItemsSource is nulled first;
            // reassigning an identical reference would not make WPF rebind.
            lstUsers.ItemsSource = null;
            lstUsers.ItemsSource = _usersAndRoles;
        }

        private void ChkAllUsersClick(object sender, RoutedEventArgs e)
        {
            LoadRolesAndUsers();
        }

        private void BtnSaveClick(object sender, RoutedEventArgs e)
        {
            // Save runs first; if it throws, the DialogResult and Close lines are skipped and the
            // window stays open.
            Save();
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Does nothing in the base window; a derived window overrides it to write its settings.
        /// </summary>
        protected virtual void Save()
        {
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void ChkIsCheckedClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is CheckBox chk)) return;
            if (!(chk.DataContext is UserItem ui)) return;

            btnDelContext.IsEnabled = _usersAndRoles.Any(ur => ur.IsChecked && ur.HasContext);
            btnSave.IsEnabled = _usersAndRoles.Any(ur => ur.IsChecked);

            // IsModified compares the item with its starting state, so checking and then
            // unchecking an originally unchecked item leaves IsModified false.
            ui.IsModified = !(ui.IsChecked == ui.IsCheckedOrginal);
        }

        private void BtnDelContextClick(object sender, RoutedEventArgs e)
        {
            if (UiMessageBox.Show("Czy na pewno chcesz usunąć zaznaczone konteksty ustawień?", "Ostrzeżenie",
                    MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes) return;
            // Only checked items that already have a stored context are deleted; the template is
            // looked up by user id when present, otherwise by role id.
            foreach (var ur in _usersAndRoles.Where(ur => ur.IsChecked && ur.HasContext))
            {
                var userId = ur.UserId;
                var roleId = ur.RoleId;
                var userViewContexts = userId.HasValue
                    ? UserView.GetUserTemplate(userId.Value, _viewName, UiContainer.ObjectName)
                    : UserView.GetRoleTemplate(roleId.Value, _viewName, UiContainer.ObjectName);

                // Report parameters are keyed by user id, so only user entries clear them.
                if (ReportControl != null && userId.HasValue)
                {
                    ReportControl.RemoveParams(userId.Value);
                }

                // A template that cannot be found is skipped rather than deleted.
                userViewContexts?.Delete();
            }

            // The list is rebuilt with new items after the deletions, and the button states are
            // recomputed with it.
            LoadRolesAndUsers();
        }

        private void ChkSelectAllClick(object sender, RoutedEventArgs e)
        {
            // An indeterminate (null) state leaves every item as it is, but the buttons and
            // binding are still refreshed below.
            if (chkSelectAll.IsChecked != null)
            {
                if ((bool) chkSelectAll.IsChecked)
                {
                    foreach (var ur in _usersAndRoles)
                    {
                        ur.IsChecked = true;
                    }
                }
                else
                {
                    foreach (var ur in _usersAndRoles)
                    {
                        ur.IsChecked = false;
                    }
                }
            }

            btnDelContext.IsEnabled = _usersAndRoles.Any(ur => ur.IsChecked && ur.HasContext);
            btnSave.IsEnabled = _usersAndRoles.Any(ur => ur.IsChecked);

            // Rebinding makes the list redraw from the item flags changed above.
            lstUsers.ItemsSource = null;
            lstUsers.ItemsSource = _usersAndRoles;
        }

        protected UserView GetUserView(UiContainer container, string viewName, UserItem userItem)
        {
            UserView uv = null;
            // IsGlobal is tested first. The global entry is looked up by container.Name rather
            // than viewName, via GetOrCreate. User and role entries only read an existing
            // template, and the method returns null when an item matches none of the three cases.
            if (userItem.IsGlobal)
                uv = UserView.GetOrCreate(null, null, container.Name, container.ObjectName);
            else if (userItem.UserId.HasValue)
                uv = UserView.GetUserTemplate(userItem.UserId.Value, viewName, container.ObjectName);
            else if (userItem.RoleId.HasValue)
                uv = UserView.GetRoleTemplate(userItem.RoleId.Value, viewName, container.ObjectName);

            return uv;
        }

        protected UserView CreateUserView(UiContainer container, string viewName, UserItem userItem)
        {
            // Builds an unsaved UserView in memory, with Name set to the container's ObjectName;
            // persisting it is left to the caller.
            var uv = new UserView();

            uv.UserId = userItem.UserId;
            uv.RoleId = userItem.RoleId;
            uv.Name = container.ObjectName;
            uv.ViewName = viewName;
            return uv;
        }
    }
}
