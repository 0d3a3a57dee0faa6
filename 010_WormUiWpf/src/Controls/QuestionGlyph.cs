/*
 * Shows the system question icon as a 32×32 message glyph.
 */
using System.Drawing;

namespace Worm.Ui.Wpf.Controls
{
    public class QuestionGlyph : SystemIconGlyph
    {
        public QuestionGlyph() : base(SystemIcons.Question)
        {
        }
    }
}
