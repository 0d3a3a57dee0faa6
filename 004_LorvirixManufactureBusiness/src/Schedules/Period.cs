/*
 * Implements a mutable start–end interval for IPeriod, built from two bounds, from a start plus a
 * duration, or from text of the form start..end. Merge widens this instance in place to cover
 * another period that overlaps or touches it.
 */
using System;

namespace Lorvirix.Manufacture.Business.Schedules {
    public class Period : IPeriod {
        public Period(IPeriod period) : this(period.Start, period.End) {
        }

        public Period(DateTime start, DateTime end) {
            Start = start;
            End = end;
        }

        public Period(DateTime start, TimeSpan duration) {
            Start = start;
            Duration = duration;
        }

        public Period(string period, IFormatProvider formatProvider = null) {
            // The split happens at the first "..". Text without ".." gives a single part, so
            // reading rng[1] throws IndexOutOfRangeException.
            var rng = period.Split(new[] { ".." }, 2, StringSplitOptions.None);
            Start = DateTime.Parse(rng[0], formatProvider);
            End = DateTime.Parse(rng[1], formatProvider);
        }

        public static implicit operator Period(string period)
            => new Period(period);

        public DateTime Start { get; set; }
        public DateTime End { get; set; }

        public TimeSpan Duration {
            get => End - Start;
            // Setting Duration moves End and leaves Start alone.
            set => End = Start + value;
        }

        /// <summary>
        /// For example, 8–12 merged with 12–14 becomes 8–14 and returns true. Merging with 13–14
        /// returns false and leaves this period unchanged.
        /// </summary>
        public bool Merge(IPeriod other) {
            if(!this.IntersectsOrAdjoins(other))
                return false;
            if(other.Start < Start)
                Start = other.Start;
            if(other.End > End)
                End = other.End;
            return true;
        }

        public override string ToString()
            => $"{Start}..{End}";

        public static bool Equals(IPeriod a, IPeriod b)
            => a.Start == b.Start && a.End == b.End;
    }
}
