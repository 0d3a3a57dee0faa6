/*
 * Brick event data adding the mouse button, as Timeline raises for clicks and double-clicks on
 * bricks.
 */
using System.Windows.Forms;

namespace Lorvirix.Manufacture.Schedule.Planer
{
    public class BrickMouseEventArgs : BrickEventArgs
    {
        public BrickMouseEventArgs(Brick brick, MouseButtons button) : base(brick)
        {
            Button = button;
        }

        public MouseButtons Button { get; }
    }
}
