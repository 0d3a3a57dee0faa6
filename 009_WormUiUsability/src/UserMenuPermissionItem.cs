/*
 * Tree items that show and edit one user's access to a navigation item. The shared base reads and
 * writes that user's permission through UserPermissionHelper and highlights items where the user
 * holds a permission of their own. The two subclasses differ only in the name they display.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Worm.Authentication;
using Worm.Ui.Core;

namespace Worm.Ui.Usability
{
	public class UserMenuPermissionItemBase : MenuPermissionItem<UserMenuPermissionItem>
	{
		protected readonly ILorvirixUser _user;

		public UserMenuPermissionItemBase(ILorvirixUser user, INavigationItem item, List<UserMenuPermissionItem> children = null) : base(item, children)
		{
			_user = user;
		}

		private bool IsUserPermission => UserPermissionHelper.IsUserPermission(_user, Permission);

		/// <summary>
		/// Depends on the logged-in session user, not the edited user: editing needs EditData on
		/// PermissionsManager.
		/// </summary>
		internal override bool IsReadOnly => !Session.LoggedUser.HasAccess(SystemPermission.PermissionsManager, AccessRights.EditData);

		public override SolidColorBrush ItemColor => IsUserPermission ? new SolidColorBrush(Colors.DarkGreen) : new SolidColorBrush(Colors.DarkBlue);

		public override FontWeight FontWeight => IsUserPermission ? FontWeights.Bold : FontWeights.Normal;

		protected override RolePermission RolePermission => UserPermissionHelper.GetUserPermission(_user, Permission);

		protected internal override void SetPermValue(AccessRights accessRights, bool skip = false)
		{
			// Stores the user's rights first, then applies the same rights to related objects,
			// passing skip through.
			UserPermissionHelper.SetUserPerm(_user, Permission, RolePermission, accessRights);
			SetRelatedObjectPerm(accessRights, skip);
		}

		/// <summary>
		/// A user in a system role aggregates to Full without reading stored rights.
		/// </summary>
		internal override AccessRights AggregatePermissions() => _user.IsInSystemRole ? AccessRights.Full : UserPermissionHelper.AggregateRights(_user, Permission);
	}

	public class UserMenuPermissionItem : UserMenuPermissionItemBase
	{
		public UserMenuPermissionItem(ILorvirixUser user, INavigationItem item, List<UserMenuPermissionItem> children = null) : base(user, item, children)
		{
			// Example: Name "Orders" with TemplateName "Sales" gives "Orders [Sales]"; an empty or
			// equal template name gives "Orders".
			Name = item.Name != item.TemplateName && !string.IsNullOrEmpty(item.TemplateName) ? item.Name + " [" + item.TemplateName + "]" : item.Name;
		}

		/// <summary>
		/// Disabled when any of the user's roles is a system role.
		/// </summary>
		public override bool IsEnabled =>
		!_user.UserRoles.Any(ur => ur.Role.IsSystem);
	}

	public class MenuUserPermissionItem : UserMenuPermissionItemBase
	{
		public MenuUserPermissionItem(ILorvirixUser user, INavigationItem item) : base(user, item)
		{
			// Labelled by the user's login name instead of the item's name.
			Name = _user.LoginName;
		}

		public override bool IsEnabled =>
		 !_user.UserRoles.Any(ur => ur.Role.IsSystem);
	}
}
