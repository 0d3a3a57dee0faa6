/*
 * Permission items bound to one role. The base class reads and writes the role's permission entry
 * for the item's permission id. RoleMenuPermissionItem is labelled with the menu name and is
 * disabled for system roles. MenuRolePermissionItem is labelled with the role name and is disabled
 * for unit and system roles.
 */
using Worm.Authentication;
using Worm.Ui.Core;
using System.Collections.Generic;

namespace Worm.Ui.Usability
{
	public class RoleMenuPermissionItemBase : MenuPermissionItem<RoleMenuPermissionItem>
	{
        protected readonly Role _role;

        public RoleMenuPermissionItemBase(Role role, INavigationItem item, IList<RoleMenuPermissionItem> children = null)
			: base(item, children)
		{
			_role = role;
		}

		#region override

		protected override RolePermission RolePermission
		{
		    get
		    {
		        // A missing entry is created and added to the role's Permissions on first access,
		        // so even reading this property adds an entry.
		        var r = _role.GetPermission(Permission);
		        if (r == null)
		            _role.Permissions.Add(Permission, r = new RolePermission { Permission = Permission });
		        return r;
		    }
		}

		internal override bool IsReadOnly
		{
			// Editing requires the logged-in user to have TakePart on AccessTemplates.
			get { return !Session.LoggedUser.HasAccess(SystemPermission.AccessTemplates, AccessRights.TakePart); }
		}

	    internal override AccessRights AggregatePermissions()
	    {
	        // System roles always report FullAccess, whatever is stored; unlike RolePermission,
	        // this read never adds an entry.
	        if (_role.IsSystem)
	            return AccessRights.FullAccess;

	        return _role.GetPermission(Permission)?.Rights ?? AccessRights.None;
	    }

	    protected internal override void SetPermValue(AccessRights accessRights, bool skip = false)
	    {
	        // Rights are stored before SetRelatedObjectPerm propagates them to children or group.
	        RolePermission.Rights = accessRights;
	        SetRelatedObjectPerm(accessRights, skip);
	    }
	    #endregion
	}

	public sealed class RoleMenuPermissionItem : RoleMenuPermissionItemBase
	{
		public RoleMenuPermissionItem(Role role, INavigationItem item, IList<RoleMenuPermissionItem> children = null)
			: base(role, item, children)
		{
			Name = item.Name != item.TemplateName && !string.IsNullOrEmpty(item.TemplateName)
				? $"{item.Name} [{item.TemplateName}]"
				: item.Name;
		}

		public override bool IsEnabled { get { return !_role.IsSystem; } }
	}

	public sealed class MenuRolePermissionItem : RoleMenuPermissionItemBase
	{
		public MenuRolePermissionItem(Role role, INavigationItem item)
			: base(role, item, null)
		{
			Name = role.Name;
		}

		/// <summary>
		/// Unit and system roles appear disabled in the per-role list.
		/// </summary>
		public override bool IsEnabled { get { return !_role.IsUnit && !_role.IsSystem; } }
	}
}
