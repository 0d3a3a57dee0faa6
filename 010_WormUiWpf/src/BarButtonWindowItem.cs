/*
 * A checkable bar item that also carries a view name.
 */
using DevExpress.Xpf.Bars;

namespace Worm.Ui.Wpf
{
    
    public class BarButtonWindowItem : BarCheckItem
    {
        public string ViewName;
    }
}
