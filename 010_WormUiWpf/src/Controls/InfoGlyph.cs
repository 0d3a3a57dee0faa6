/*
 * Shows the system information icon as a 32×32 message glyph.
 */
using System.Drawing;

namespace Worm.Ui.Wpf.Controls
{
    public class InfoGlyph : SystemIconGlyph
    {
        public InfoGlyph() : base(SystemIcons.Information)
        {
        }
    }
}
