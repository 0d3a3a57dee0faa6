using DevExpress.Xpf.Bars;
using DevExpress.Xpf.NavBar;

namespace Worm.Ui.Wpf.Controls
{
    /// <summary>A category (navigation group) entry of the view holder's category menu.</summary>
    public class NavGroupButton : BarButtonItem
    {
        public NavGroupButton(NavSubItem parent, NavBarGroup navBarGroup)
        {
            Parent = parent;
            NavBarGroup = navBarGroup;
            Content = navBarGroup.Header;
        }

        public new NavSubItem Parent { get; }
        public NavBarGroup NavBarGroup { get; }
    }
}
