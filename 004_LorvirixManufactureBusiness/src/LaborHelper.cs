/*
 * Extension that recomputes an ILaborTime's duration as finish date minus start date.
 */
using Worm;

namespace Lorvirix.Manufacture.Business
{
    internal static class LaborHelper
    {
        internal static void UpdateLaborTime(this ILaborTime labor)
        {
            var newLaborTime = labor.FinishDate - labor.StartDate;
            // The difference is null when either date is missing; null and negative spans leave
            // the previous LaborTime unchanged, and zero is accepted.
            if (newLaborTime?.Ticks >= 0)
            {
                labor.LaborTime = newLaborTime.Value;
            }
        }
    }
}
