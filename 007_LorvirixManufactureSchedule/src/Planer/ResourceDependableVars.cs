using System;

namespace Lorvirix.Manufacture.Schedule.Planer
{
    /// <summary>
    /// A brick's norm on one allowed resource: its setup, cycle and batch there.
    /// </summary>
    public sealed class ResourceDependableVars
    {
        public int Id { get; set; }

        public Resource Resource { get; set; }

        public int Priority { get; set; }

        public TimeSpan? SetupTime { get; set; }

        public TimeSpan CycleTime { get; set; }

        public int ItemsPerCycle { get; set; }
    }
}
