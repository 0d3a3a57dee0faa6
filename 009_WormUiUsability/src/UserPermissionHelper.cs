/*
 * Works out and edits a user's access rights for one permission id, where rights come from the
 * user's roles plus optional user-level entries in UserRolePermissions. Role rights are combined
 * with bitwise OR, and a user-level entry overrides them. SetUserPerm keeps a user-level entry
 * only when the wanted rights differ from the role-only total.
 */
using System;
using System.Linq;
using Worm.Authentication;
using Worm.Ui.Core;

namespace Worm.Ui.Usability
{
    internal static class UserPermissionHelper
    {
        internal static void SetUserPerm(ILorvirixUser user,int permission, RolePermission rolePerm, AccessRights newRights)
        {
            
            var ids = user.UserRolePermissions.ToArray().Select(rp => rp.Permission);
            // Index of the first entry for this permission, or -1 when the user has none.
            var idxExtPerm = ids.ToList().IndexOf(permission);

            // If the roles alone already yield newRights, an override would be redundant, so any
            // existing one is dropped.
            if (IsUserAndRoleSame(user,permission, newRights))
            {
                if (idxExtPerm != -1)
                    user.UserRolePermissions.RemoveAt(idxExtPerm);
            }
            else
            {
                if (idxExtPerm == -1)
                {
                    // rolePerm is added only when no entry exists, but its Rights is set in both
                    // cases.
                    user.UserRolePermissions.Add(rolePerm);
                }
                rolePerm.Rights = newRights;
            }
        }

        private static bool IsUserAndRoleSame(ILorvirixUser user, int permission,AccessRights newRights)
        {
                return GetUserRolesAccessRights(user, permission) == newRights;
        }

        private static AccessRights GetUserRolesAccessRights(ILorvirixUser user, int permission)
        {
            // ORs the rights from each role that defines this permission, skipping user-level
            // entries; with no such role the result stays Forbidden.
            return user.UserRoles.Select(ur => ur.Role.GetPermission(permission))
                .Where(rp=>rp!=null && !rp.IsUser)
                .Aggregate(AccessRights.Forbidden, (current, rp) => current | rp.Rights);
        }

        internal static AccessRights AggregateRights(ILorvirixUser user,int permissionId)
        {
            // Role entries (IsUser false) sort first and are ORed together, then a user entry
            // replaces the total: roles giving View and Edit plus a user entry of View yield View.
            return user.UserRolePermissions
                .Where(rp => rp.Permission == permissionId)
                .Concat(user.UserRoles.Select(ur => ur.Role.GetPermission(permissionId)).Where(rp => rp != null))
                .OrderBy(rp=>rp.IsUser)
                .Aggregate(AccessRights.Forbidden, (current, perm) => perm.IsUser ? perm.Rights : current | perm.Rights);
        }

        internal static bool IsUserPermission(ILorvirixUser user,int permission)
        {
            // A user in any system role is never reported as having a user-level entry.
            if (user.UserRoles.Any(ur=>ur.Role.IsSystem)) return false;
            return user.UserRolePermissions.Get(rp => rp.Permission == permission) != null;
        }

        internal static RolePermission GetUserPermission(ILorvirixUser user, int permission)
        {
            var perm = user.UserRolePermissions.GetOrCreate(pr => pr.Permission == permission);
            if (perm.IsNew)
            {
                perm.User = user;
                perm.Permission = permission;
            }
            return perm;
        }
    }
}
