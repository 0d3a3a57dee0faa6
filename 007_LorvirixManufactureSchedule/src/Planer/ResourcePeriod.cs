using System;
using System.Collections.Generic;
using System.Linq;
using Lorvirix.Manufacture.Business.Schedules;
using Worm.Core;

namespace Lorvirix.Manufacture.Schedule.Planer
{
    /// <summary>
    /// Okres wykonywany na zasobie. Domyślnie wyświetlany na oknie <see cref="Timeline"/> w postaci prostokąta
    /// </summary>
    public sealed class ResourcePeriod : Period, IResourcePeriod
    {
        /// <summary>
        /// Konstruktor kopiujący
        /// </summary>
        /// <param name="period">Kopiowany interfejs <see cref="IResourcePeriod"/></param>
        public ResourcePeriod(IResourcePeriod period) : this(period.Resource, period.Start, period.End) { }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="resource">Zasób</param>
        /// <param name="start">Początek okresu</param>
        /// <param name="end">Koniec okresu</param>
        public ResourcePeriod(Resource resource, DateTime start, DateTime end) : base(start, end)
        {
            Resource = resource;
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="resource">Zasób</param>
        /// <param name="start">Początek okresu</param>
        /// <param name="duration">Czas trwania okresu</param>
        public ResourcePeriod(Resource resource, DateTime start, TimeSpan duration) : base(start, duration)
        {
            Resource = resource;
        }

        /// <summary>
        /// Zasób wykonujący okres
        /// </summary>
        public Resource Resource { get; set; }

        /// <summary>
        /// Zwraca sekwencję okresów czasowych z <paramref name="source"/> należących do zasobu <paramref name="brick.Resource"/> 
        /// pokrywających się z <paramref name="brick"/>, z wyłączeniem automatycznie wydłużanych.
        /// </summary>
        public static IEnumerable<IResourcePeriod> GetIntersectings(IEnumerable<IResourcePeriod> source, Brick brick)
        {
            // Yields nothing when the brick auto-extends, and never the brick itself. Only periods
            // on the very same resource instance count, since resources are compared by reference.
            return source
                .Where(other => !ReferenceEquals(other, brick)
                                && ReferenceEquals(other.Resource, brick.Resource)
                                && !brick.AutoExtend
                                && other.Intersects(brick));
        }

        /// <summary>
        /// Czas na zasobie <see cref="Brick.Resource"/> wypełniony wydarzeniami i przerwami w danym <see cref="Period"/>
        /// </summary>
        /// <param name="extend">Czy wydłużać ze względu na przerwy?</param>
        /// <returns>Czas kolizji</returns>
        public TimeSpan GetGapConflictsDuration(bool extend)
        {
            // Sums the clipped overlaps in ticks, so a gap counts only for its part inside the
            // period, extended if requested.
            var duration = GetGapConflicts(this, extend).Sum(conflict => conflict.Duration.Ticks);
            return TimeSpan.FromTicks(duration);
        }

        /// <summary>
        /// Czas na zasobie <see cref="Brick.Resource"/> wypełniony wydarzeniami i przerwami w danym <see cref="Period"/>
        /// </summary>
        /// <param name="resPeriod">Okres czasowy wykorzystywany na zasobie</param>
        /// <param name="extend">Czy wydłużać ze względu na przerwy?</param>
        /// <returns>Czas kolizji</returns>
        public static IEnumerable<Period> GetGapConflicts(IResourcePeriod resPeriod, bool extend)
        {
            // A period without a resource has no gaps, so the sequence is empty.
            if (resPeriod.Resource == null) yield break;
            // Only gaps lying in the 180 days from the start are considered, so an extension
            // reaching past that window finds no further gaps.
            var window = new Period(resPeriod.Start, TimeSpan.FromDays(180));
            var updown = resPeriod.Resource.Gaps.Where<IPeriod>(gap => gap.IsIn(window));
            var capacity = resPeriod.Resource.GetCalendarOccurances(window);
            var gaps = PeriodExtension.Merge(updown.Concat(capacity));
            var result = new Period(resPeriod);

            // The end is re-checked for each gap, so an extension can pull later gaps in.
            // Extension is lazy: result.End moves only as the caller enumerates.
            foreach (var conflict in gaps.TakeWhile(gap => gap.Start < result.End))
            {
                if (extend)
                {
                    // A gap starting inside the period adds its full length, and one already
                    // running at the start adds only what remains of it. Example: 8:00–10:00 with
                    // a 9:00–9:30 gap ends at 10:30, and a 7:30–8:15 gap adds 15 minutes.
                    if (resPeriod.Start <= conflict.Start)
                        result.End += conflict.Duration;
                    else
                        result.End += conflict.End - resPeriod.Start;
                }
                // Each gap is clipped to the period as extended so far.
                yield return conflict.Intersection(result);
            }
        }

        /// <summary>
        /// Segmenty tego brick'a w rozłączne części ze względu na gapy
        /// </summary>
        public static IEnumerable<ResourcePeriod> GetSegments(IResourcePeriod brick)
        {
            // Works on a copy, so the brick's own start and end stay put.
            var period = new ResourcePeriod(brick);
            using (var gaps = GetGapConflicts(brick, false).GetEnumerator())
            {
                Period current = null;

                // Each gap closes the current segment at its start and opens the next at its end.
                // Example: 8:00–12:00 with a 9:00–10:00 gap gives 8:00–9:00 and 10:00–12:00. With
                // no gaps the whole period comes back once.
                while (gaps.MoveNext())
                {
                    current = gaps.Current;
                    period.End = current.Start;
                    yield return period;

                    period.Start = current.End;
                }

                period.End = brick.End;
                yield return period;
            }
        }
    }
}
