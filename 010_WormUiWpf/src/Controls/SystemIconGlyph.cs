/*
 * Converts a System.Drawing icon into a WPF bitmap through its handle and shows it at 32 by 32
 * pixels; each subclass passes one system icon.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Image = System.Windows.Controls.Image;

namespace Worm.Ui.Wpf.Controls
{
    /// <summary>A message glyph showing one of the system's message icons.</summary>
    public abstract class SystemIconGlyph : UserControl
    {
        protected SystemIconGlyph(Icon icon)
        {
            // Int32Rect.Empty takes the icon's whole area.
            Content = new Image
            {
                Width = 32,
                Height = 32,
                Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions())
            };
        }
    }
}
