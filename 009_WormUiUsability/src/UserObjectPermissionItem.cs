/*
 * Presents one permission of one user as a grid row whose four check boxes read and write the
 * user's access-right flags for that permission. Each getter asks AggregatePermissions, which
 * returns Administration when any of the user's roles is a system role and otherwise asks
 * UserPermissionHelper to combine the rights. Each setter sets or clears one flag on that combined
 * value and writes the result back through UserPermissionHelper.SetUserPerm. After a write, change
 * notices for ItemColor and FontWeight are raised, so the row's colour and weight follow
 * UserPermissionHelper.IsUserPermission.
 */
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using Worm.Authentication;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Annotations;

namespace Worm.Ui.Usability
{
    public class UserObjectPermissionItem : IPermissionItem,
                                            INotifyPropertyChanged
    {
        private readonly ILorvirixUser _user;
        /// <summary>
        /// Permission identifier passed to every UserPermissionHelper call; the constructor leaves
        /// it at zero, so it must be set before the item is bound.
        /// </summary>
        public int Permission;

        public string Name { get; set; }

        public UserObjectPermissionItem(ILorvirixUser user)
        {
            this._user = user;
        }

        private bool IsUserPermission => UserPermissionHelper.IsUserPermission(this._user, Permission);

        /// <summary>
        /// Editing depends on the logged-in session user holding Update on PpPermToUser, not on the
        /// user shown in the row.
        /// </summary>
        public bool IsReadOnly => !Worm.Authentication.Session.LoggedUser.HasAccess(SystemPermission.PpPermToUser, AccessRights.Update);

        public SolidColorBrush ItemColor
        {
            get
            {
                // Dark green marks rows where IsUserPermission is true and dark blue the rest; a
                // new brush is created on every read.
                if (!IsUserPermission)
                    return new SolidColorBrush(Colors.DarkBlue);
                return new SolidColorBrush(Colors.DarkGreen);
            }
        }

        public FontWeight FontWeight
        {
            get
            {
                if (!IsUserPermission)
                    return FontWeights.Normal;
                return FontWeights.Bold;
            }
        }

        protected RolePermission UserRolePermission => UserPermissionHelper.GetUserPermission(this._user, Permission);

        public bool HasReadRight
        {
            get { return this.HasAccess(AccessRights.Read); }
            set { SetPermValue(value, AccessRights.Read); }
        }

        public bool HasUpdateRight
        {
            get { return this.HasAccess(AccessRights.Update); }
            set { SetPermValue(value, AccessRights.Update); }
        }

        public bool HasDeleteRight
        {
            get { return this.HasAccess(AccessRights.Delete); }
            set { SetPermValue(value, AccessRights.Delete); }
        }

        public bool HasCreateRight
        {
            get { return this.HasAccess(AccessRights.Create); }
            set { SetPermValue(value, AccessRights.Create); }
        }

        private void SetPermValue(bool value, AccessRights accessRights)
        {
            // Works from the combined rights, not only the user's own entry; e.g. with Read and
            // Update combined, clearing Update writes Read alone, and setting Delete writes Read,
            // Update and Delete.
            var rights = (int)AggregatePermissions();
            var setRights =
                (AccessRights)(value ? (rights | (int)accessRights) : (rights & ~(int)accessRights));
            UserPermissionHelper.SetUserPerm(this._user, Permission, UserRolePermission, setRights);
            // Passing this item makes OnEditValueChanged raise the ItemColor and FontWeight
            // notices so the row restyles after the write; the event args are not read there, so
            // null is passed.
            OnEditValueChanged(this, null);
        }


        private bool HasAccess(AccessRights rights)
        {
            // True only if every flag in rights is present, so a mask of several flags needs all
            // of them.
            return (AggregatePermissions() & rights) == rights;
        }

        public AccessRights AggregatePermissions()
        {
            var user = this._user;
            // A system role returns Administration without asking UserPermissionHelper, so
            // per-permission settings of such users are not read here.
            if (user.UserRoles.Any(ur => ur.Role.IsSystem))
                return AccessRights.Administration;
            else
                return UserPermissionHelper.AggregateRights(user, Permission);
        }

        public void OnEditValueChanged(IPermissionItem permItem, EditValueChangedEventArgs e)
        {
            // A null item is ignored and no notice is raised.
            if (permItem == null)
                return;

            permItem.OnPropertyChanged("ItemColor");
            permItem.OnPropertyChanged("FontWeight");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
