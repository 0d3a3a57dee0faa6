using System.ComponentModel;
using DevExpress.Xpf.Editors;
using Worm.Authentication;

namespace Worm.Ui.Usability
{
    /// <summary>
    /// Grid row for one protected item of a role: each right flag reads and writes the role's
    /// permission entry, saved with the role.
    /// </summary>
    public class PermissionItem : IPermissionItem
    {
        private readonly Role _role;

        public PermissionItem(Role role)
        {
            _role = role;
        }

        public string Name { get; set; }
        public int Permission { get; set; }

        public bool IsReadOnly => _role.IsSystem || _role.IsUnit ||
                                  !Session.LoggedUser.HasAccess(SystemPermission.PermissionsManager, AccessRights.EditData);

        public bool HasReadRight { get => HasAccess(AccessRights.Read); set => SetPermValue(value, AccessRights.Read); }
        public bool HasUpdateRight { get => HasAccess(AccessRights.Update); set => SetPermValue(value, AccessRights.Update); }
        public bool HasDeleteRight { get => HasAccess(AccessRights.Delete); set => SetPermValue(value, AccessRights.Delete); }
        public bool HasCreateRight { get => HasAccess(AccessRights.Create); set => SetPermValue(value, AccessRights.Create); }

        private AccessRights Rights => _role.IsSystem ? AccessRights.Full : _role.GetPermission(Permission)?.Rights ?? AccessRights.None;

        private bool HasAccess(AccessRights rights) => (Rights & rights) == rights;

        /// <summary>The role's entry is added on the first change; other flags keep their values.</summary>
        private void SetPermValue(bool value, AccessRights accessRights)
        {
            if (IsReadOnly)
                return;
            var permission = _role.GetPermission(Permission);
            if (permission == null)
                _role.Permissions.Add(Permission, permission = new RolePermission());
            permission.Rights = value ? permission.Rights | accessRights : permission.Rights & ~accessRights;
            // An empty name tells the grid that every flag of the row may have changed.
            OnPropertyChanged(string.Empty);
        }

        public void OnEditValueChanged(IPermissionItem permItem, EditValueChangedEventArgs e)
        {
            permItem?.OnPropertyChanged(string.Empty);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
