using System.Linq;
using DevExpress.Xpf.Bars;

namespace Worm.Ui.Wpf.Controls
{
    public partial class ViewHolder
    {
        /// <summary>The link of the view menu under the mouse, or null.</summary>
        private BarItemLinkBase GetBarItemLinkInfoOverMouse() =>
            bsCategoryItems.ItemLinks.FirstOrDefault(l => l.LinkControl?.IsMouseOver == true);
    }
}
