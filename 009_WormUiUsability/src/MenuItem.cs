/*
 * Builds a menu node from a navigation item by copying its permission id, identity, parent, type
 * and priority; a concrete NavigationItem also supplies the view name and report flag. The
 * permission members do nothing here: there is no role permission, the node is never read-only,
 * aggregated rights are None, and setting a value has no effect.
 */
using System.Diagnostics;
using Worm.Authentication;
using Worm.Ui.Core;

namespace Worm.Ui.Usability
{
    [DebuggerDisplay("{Type}: {Name}")]
    class MenuItem : MenuPermissionItem
    {
        public MenuItem(INavigationItem item)
        {
            Permission = item.PermissionId;
            Id = item.Id;
            ParentId = item.ParentId;
            Type = item.Type;
            Priority = item.Priority;
            // For example, Name "Orders" with TemplateName "Sales" gives "Orders [Sales]"; an
            // empty template name, or one equal to the name, leaves just "Orders".
            Name = item.Name != item.TemplateName && !string.IsNullOrEmpty(item.TemplateName)
                ? $"{item.Name} [{item.TemplateName}]"
                : item.Name;

            var navigationItem = item as NavigationItem;
            if (navigationItem == null)
                return;

            ViewName = navigationItem.ViewName;
            // A missing UserView or Container gives false.
            IsReport = navigationItem.UserView?.Container?.IsReport ?? false;
        }

        public bool IsReport { get; set; }

        protected override RolePermission RolePermission
        {
            get { return null; }
        }

        internal override bool IsReadOnly
        {
            get { return false; }
        }

        internal override AccessRights AggregatePermissions()
        {
            return AccessRights.None;
        }

        protected internal override void SetPermValue(AccessRights accessRights, bool skip = false)
        {
        }
    }
}
