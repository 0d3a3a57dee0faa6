/*
 * Combinable flags for which brick states to show, with All equal to 7.
 */
using System;

namespace Lorvirix.Manufacture.Schedule.Planer
{
    [Flags]
    public enum BrickVisibility
    {
        Active = 1,
        Running = 2,
        Complete = 4,
        All = Active | Running | Complete
    }
}
