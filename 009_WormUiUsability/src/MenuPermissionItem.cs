/*
 * Generic permission node that holds typed children and a parent Group, and spreads a rights
 * change through the menu tree. A subclass stores the new rights first and then calls
 * SetRelatedObjectPerm. A Menu pushes its Right down to each child, and a ViewMenuItem grants its
 * group Read when the group has no rights. Propagated calls pass skip=true, so a change travels
 * only one level and raises no property change there.
 */
using System.Collections.Generic;
using Worm.Authentication;
using Worm.Ui.Core;

namespace Worm.Ui.Usability
{
    public abstract class MenuPermissionItem<T> : MenuPermissionItem where T : MenuPermissionItem
    {
        private readonly IList<T> children;

        protected MenuPermissionItem(INavigationItem item, IList<T> children)
        {
            // Null children leave the field null, so Menu propagation is skipped.
            if (children != null) {
                this.children = children;
            }

            Permission = item.PermissionId;
            Id = item.Id;
            ParentId = item.ParentId;
            Type = item.Type;
            Priority = item.Priority;
        }

        public virtual bool IsEnabled { get { return true; } }
        public T Group { get; set; }

        protected void SetRelatedObjectPerm(AccessRights accessRights, bool skip)
        {
            if (skip)
                return;

            switch (Type) {
            case TemplateType.Menu:
                if (children != null) {
                    foreach (var child in children)
                        child.SetPermValue(Right, true);
                }
                break;

            case TemplateType.ViewMenuItem:
                var group = Group;
                // Only a grant (rights other than None) lifts the group; removing rights leaves
                // the group as it is.
                if (group != null && group.Right == AccessRights.None && accessRights != AccessRights.None)
                    group.SetPermValue(AccessRights.Read, true);
                break;
            }

            OnPropertyChanged("Right");
        }
    }
}
