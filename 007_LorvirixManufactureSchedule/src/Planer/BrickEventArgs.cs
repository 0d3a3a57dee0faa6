/*
 * Event data carrying the brick an event is about, fixed when created.
 */
using System;

namespace Lorvirix.Manufacture.Schedule.Planer
{
    public class BrickEventArgs : EventArgs
    {
        public BrickEventArgs(Brick brick)
        {
            Brick = brick;
        }

        public Brick Brick { get; }
    }
}
