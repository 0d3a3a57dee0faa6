using DevExpress.Xpf.Bars;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.Controls
{
    /// <summary>A view entry of the view holder's view menu, standing for a navigation item.</summary>
    public class NavButton : BarButtonItem, INavItem
    {
        public NavButton(NavBarItemEx item)
        {
            NavBarItem = item;
            Content = item.Content;
            Glyph = item.ImageSource;
        }

        public NavBarItemEx NavBarItem { get; }
        public UiContainer Container => NavBarItem.Container;
        public string ContainerName => Container?.Name;
        public string TemplateName => Container?.ObjectName;
        object INavItem.Content => Content;
    }
}
