/*
 * Shows the system error icon as a 32×32 message glyph.
 */
using System.Drawing;

namespace Worm.Ui.Wpf.Controls
{
    public class ErrorGlyph : SystemIconGlyph
    {
        public ErrorGlyph() : base(SystemIcons.Error)
        {
        }
    }
}
