using DevExpress.Xpf.Bars;

namespace Worm.Ui.Wpf.Controls
{
    /// <summary>The category menu of the view holder; remembers the chosen category.</summary>
    public class NavSubItem : BarSubItem
    {
        public NavGroupButton CurrentCategoryItem { get; set; }
    }
}
