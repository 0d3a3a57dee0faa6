using System;
using System.Linq;
using DevExpress.Xpf.Bars;

namespace Worm.Ui.Wpf.Controls
{
    public partial class ViewHolder
    {
        /// <summary>The link of the view menu under the mouse, or null.</summary>
        private BarItemLinkBase GetBarItemLinkInfoOverMouse() =>
            bsCategoryItems.ItemLinks.FirstOrDefault(l => l.LinkControl?.IsMouseOver == true);

        /// <summary>The view menu is rebuilt when it opens, so views added or renamed meanwhile show.</summary>
        private void BsCategoryItems_OnPopup(object sender, EventArgs e)
        {
            InitNavItemsButtons(bsCategoryItems.Content as string);
        }
    }
}
