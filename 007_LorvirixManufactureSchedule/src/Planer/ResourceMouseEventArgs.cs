/*
 * Event data naming the resource row and the mouse button of a mouse action, both fixed when
 * created.
 */
using System;
using System.Windows.Forms;

namespace Lorvirix.Manufacture.Schedule.Planer
{
    public class ResourceMouseEventArgs : EventArgs
    {
        public ResourceMouseEventArgs(Resource resource, MouseButtons button)
        {
            Resource = resource;
            Button = button;
        }

        public Resource Resource { get; }

        public MouseButtons Button { get; }
    }
}
