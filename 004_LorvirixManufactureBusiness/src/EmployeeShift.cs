/*
 * Stores a shift's start and end times as text and derives its length, treating an end earlier
 * than the start as a shift that crosses midnight.
 */
using System;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    public class EmployeeShift : MRPObject<EmployeeShift>
    {
        [DbField]
        public string Start { get; set; }

        [DbField]
        public string End { get; set; }

        public TimeSpan Duration
        {
            get
            {
                var vStart = TimeSpan.Parse(Start);
                var vEnd = TimeSpan.Parse(End);

                if (vEnd >= vStart)
                {
                    return vEnd - vStart;
                }
                else if (vEnd < vStart)
                {
                    // With Start 22:00 and End 06:00 this gives 24h + 6h − 22h = 8 hours.
                    return TimeSpan.FromHours(24) + vEnd - vStart;
                }

                return TimeSpan.Zero;
            }
        }
    }
}
