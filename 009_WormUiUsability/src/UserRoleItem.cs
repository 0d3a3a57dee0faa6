/*
 * Wraps one role and one user as a row for editing the user's membership in that role and its
 * priority. It reads and changes the user's UserRoles list directly. Editing is allowed only when
 * the logged-in user has Edit rights on SystemPermission.UserRolePermission.
 */
using System.Linq;
using Worm.Authentication;
using Worm.Ui.Core;

namespace Worm.Ui.Usability
{
    public class UserRoleItem
    {
        private readonly ILorvirixUser _user;
        private readonly Role _role;

        public UserRoleItem(Role role, ILorvirixUser user)
        {
            _role = role;
            _user = user;
        }

        public bool IsReadOnly
        {
            get
            {
                return !Session.LoggedUser.HasAccess(SystemPermission.UserRolePermission, AccessRights.Edit);
            }
        }

        public string Name
        {
            get
            {
                return _role.Name;
            }
        }
        public int Priority
        {
            get
            {
                // Priority lives on the user's link to this role; it reads as 0 when the user
                // lacks the role, and the setter ignores writes in that case.
                var current = _user.UserRoles.FirstOrDefault(r => r.RoleId == _role.Id);
                return current != null ? current.Priority : 0;
            }
            set
            {
                var current = _user.UserRoles.FirstOrDefault(r => r.RoleId == _role.Id);
                if (current != null)
                    current.Priority = value;
            }
        }
        public bool HasRole
        {
            get
            {
                return _user.UserRoles.Any(r => r.RoleId == _role.Id);
            }
            set
            {
                if (value)
                {
                    // Adds a link only if none exists, so checking an already granted role creates
                    // no duplicate; Priority is left at its default.
                    if (_user.UserRoles.All(r => r.RoleId != _role.Id))
                    {
                        _user.UserRoles.Add(new UserRole
                        {
                            RoleId=_role.Id,
                            UserId=_user.Id
                        });
                    }
                }
                else
                {
                    // Scans the list by index and removes entries linked to this role.
                    for (int i = 0; i < _user.UserRoles.Count; i++)
                    {
                        if (_user.UserRoles[i].RoleId == _role.Id)
                        {
                            _user.UserRoles.RemoveAt(i);
                        }
                    }
                }
            }
        }
    }
}
