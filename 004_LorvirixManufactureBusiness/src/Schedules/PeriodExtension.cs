/*
 * Provides interval tests and combinators over IPeriod. The strict tests treat touching ends as no
 * overlap, and the non-strict ones count touching as contact. Merge collapses any sequence into
 * sorted, non-overlapping periods.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorvirix.Manufacture.Business.Schedules {
    public static class PeriodExtension {
        /// <summary>
        /// For example, 8–12 and 12–14 do not intersect, but IntersectsOrAdjoins is true for them.
        /// </summary>
        public static bool Intersects(this IPeriod period, IPeriod other)
            => period.Start < other.End && period.End > other.Start;

        public static bool IntersectsOrAdjoins(this IPeriod period, IPeriod other)
            => period.Start <= other.End && period.End >= other.Start;

        /// <summary>
        /// This is the same test as Intersects, so a partial overlap counts, not only full
        /// containment.
        /// </summary>
        public static bool IsIn(this IPeriod period, DateTime start, DateTime end)
            => period.Start < end && period.End > start;

        public static bool IsIn(this IPeriod period, IPeriod container)
            => period.IsIn(container.Start, container.End);

        public static bool IsInOrSticked(this IPeriod period, DateTime start, DateTime end)
            => period.Start <= end && period.End >= start;

        public static bool IsInOrSticked(this IPeriod period, IPeriod container)
            => period.IsInOrSticked(container.Start, container.End);

        /// <summary>
        /// Check Intersects first; for disjoint inputs the result has End before Start.
        /// </summary>
        public static Period Intersection(this IPeriod period, IPeriod other)
            => new Period(
                period.Start > other.Start ? period.Start : other.Start,
                period.End < other.End ? period.End : other.End
            );

        /// <summary>
        /// Inputs are copied into new Period objects, so the source is never changed. Because the
        /// split test is strict, touching periods join. For example, 8–10, 9–12, 12–13 and 14–15
        /// give 8–13 and 14–15.
        /// </summary>
        public static IEnumerable<Period> Merge<T>(this IEnumerable<T> source) where T : IPeriod {
            Period current = null;
            foreach(var p in source.OrderBy(p => p.Start)) {
                if(current == null) { // pierwszy
                    current = new Period(p);
                } else if(current.End < p.Start) { // bez wspólnej treści
                    yield return current;
                    current = new Period(p);
                } else if(current.End < p.End) { // wspólna treść
                    current.End = p.End;
                }
            }
            // An empty source yields nothing.
            if(current != null) yield return current;
            yield break;
        }
    }
}
