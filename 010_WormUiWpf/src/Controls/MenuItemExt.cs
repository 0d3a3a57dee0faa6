using System.Windows.Controls;

namespace Worm.Ui.Wpf.Controls
{
    /// <summary>A menu item carrying the text it inserts.</summary>
    public class MenuItemExt : MenuItem
    {
        public string Value { get; set; }
    }
}
