/*
 * A user or role entry in a designer list. Its label is marked when a designer-type saved view
 * already exists for that user or role, template and view name.
 */
using System.Linq;
using Worm.Authentication;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.Designer
{
    public sealed class DesignerUserRoleItem
    {
        private bool? _viewExists;

        public DesignerUserRoleItem(IUser user, Role role, string templateName,string viewName)
        {
            User = user;
            Role = role;
            TemplateName = templateName;
            ViewName = viewName;
        }
        
        /// <summary>
        /// An item with a Role counts as a role even if User is also set.
        /// </summary>
        public bool IsRole => Role != null;

        public string TemplateName { get; set; }

        public string ViewName { get; set; }

        /// <summary>
        /// Queries UserView once and caches the answer. It is true if any row matching role id,
        /// user id, template name and view name is of the Designer type; a null User or Role
        /// matches a null id.
        /// </summary>
        public bool ViewExists
        {
            get
            {
                if (!_viewExists.HasValue)
                {
                    var userId = ((IDbObject)User)?.Id;
                    var roleId = (Role as DbObject)?.Id;
                    _viewExists = DbObject<UserView>.Where(ut => ut.RoleId == roleId && ut.UserId == userId && ut.Name == TemplateName && ut.ViewName == ViewName)
                        .Load().Any(ut => ut.ViewType == TemplateViewType.Designer);
                }

                return _viewExists.Value;
            }
        }

        public IUser User { get; set; }
        public Role Role { get; set; }

        /// <summary>
        /// A match from ViewExists appends " (*)" to the label.
        /// </summary>
        public string DisplayName => (IsRole ? "Rola: " + Role.Name : "Użytkownik: " + User.LoginName) + (ViewExists ? " (*)" : "");

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
