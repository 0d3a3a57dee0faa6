/*
 * Shows the system warning icon as a 32×32 message glyph.
 */
using System.Drawing;

namespace Worm.Ui.Wpf.Controls
{
    public class WarnGlyph : SystemIconGlyph
    {
        public WarnGlyph() : base(SystemIcons.Warning)
        {
        }
    }
}
