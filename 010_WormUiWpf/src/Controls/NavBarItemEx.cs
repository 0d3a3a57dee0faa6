/*
 * Navigation bar entry wrapping a NavigationItem, taking its caption, group name, icon and report
 * tooltip from the item's user view and container. The other properties read through Item, so they
 * follow whatever view it holds.
 */
using System.Linq;
using System.Windows.Media;
using DevExpress.Xpf.NavBar;
using Worm.Ui.Core;

// ReSharper disable once CheckNamespace
namespace Worm.Ui.Wpf.Controls
{
    public class NavBarItemEx : NavBarItem
    {
        public NavigationItem Item { get; set; }

        public NavBarItemEx(NavigationItem item, string groupName)
        {
            var iconName = item.UserView.Name;
            var container = item.UserView.Container;
            // First report item in the container, or null when there is none.
            var report = (UiBaseReport)container.Items.FirstOrDefault(it => it is UiBaseReport);
            Item = item;
            Content = item.Name;
            GroupName = groupName;
            ImageSource = WpfProvider.GetImage(container, iconName);
            // Only report containers get a tooltip: the report's short description, or the view
            // name when that is missing.
            ToolTip = container.IsReport ? (report?.ShortDescription ?? iconName) : null;
        }

        public readonly string GroupName;
        

        public UiContainer Container => Item.UserView.Container;

        public int PermissionId => Item.PermissionId;

        /// <summary>
        /// Index in NaviBarGroup
        /// </summary>
        public int Index => Group?.Items.IndexOf(this) ?? 0;

        public string Name => Item.UserView.Name;

        /// <summary>
        /// Clear cached UserView 
        /// </summary>
        public void ClearCache() => Item.UserView = null;

        
    }
}
