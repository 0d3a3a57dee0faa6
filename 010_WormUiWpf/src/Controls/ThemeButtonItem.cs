using DevExpress.Xpf.Bars;

namespace Worm.Ui.Wpf.Controls
{
    /// <summary>A theme entry: clicking it applies the theme named by its caption and keeps it for the user.</summary>
    public class ThemeButtonItem : BarButtonItem
    {
        public ThemeButtonItem()
        {
            ItemClick += (s, e) =>
            {
                var name = Content as string;
                AppTheme.Current = AppTheme.GetUiTheme(name);
                AppTheme.UserTheme = name;
            };
        }
    }
}
