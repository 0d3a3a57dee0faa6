/*
 * Stores a named calendar as dated periods, each tied to a weekly template, plus a list of holiday
 * dates, and turns them into on/off switch points and working intervals. GetChanges walks the
 * periods in start order and clips each to the query window. For each period it asks that period's
 * template for switch points, skipping holiday dates. GetOccurrences folds those points into
 * merged periods through Repetition.GetPeriods. Periods and holidays load lazily from the database
 * and are saved after the calendar row, once its Id exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Worm;

namespace Lorvirix.Manufacture.Business.Schedules {
    public sealed class Calendar : DbObject<Calendar> {

        [DbField("Name", 100, FieldFlags.MasterId)]
        private string name;

        [Required, StringLength(100)]
        public string Name {
            get => name;
            set => Set(ref name, value);
        }

        private DbSet<CalendarPeriod> _periods;

        public DbSet<CalendarPeriod> Periods {
            // Loads on first read, filtered by this calendar's Id. Assigning a set replaces the
            // cached one, and OnAfterSave saves whichever set is held.
            get => _periods ?? (_periods = CalendarPeriod.Select(this).Load());
            set => _periods = value;
        }

        private DbSet<CalendarHoliday> _holidays;

        public DbSet<CalendarHoliday> Holidays {
            get => _holidays ?? (_holidays = CalendarHoliday.Select(this).Load());
            set => _holidays = value;
        }

        public override void Clear() {
            base.Clear();
            // Dropping the cached periods makes the next read of Periods reload them from the
            // database.
            _periods = null;
        }

        public IEnumerable<KeyValuePair<DateTime, bool>> GetChanges(IPeriod window) {
            if(Periods == null)
                yield break;
            foreach(var period in Periods.OrderBy(period => period.StartDate)) {
                // Open ends become DateTime.MinValue and DateTime.MaxValue, so a period with both
                // dates null overlaps every window.
                var p = new Period(
                    period.StartDate.GetValueOrDefault(DateTime.MinValue),
                    period.EndDate.GetValueOrDefault(DateTime.MaxValue));
                if(!p.Intersects(window))
                    continue;
                var windowIntersection = p.Intersection(window);
                // Holiday dates become a hash set that the template checks day by day.
                var excludeDays = Holidays.Select(h => h.Date).ToHashSet();
                var changes = period.Template.GetChanges(windowIntersection, excludeDays);
                foreach(var c in changes)
                    yield return c;
            }
        }

        /// <summary>
        /// With invert set, the gaps between occurrences inside the window are returned instead of
        /// the occurrences.
        /// </summary>
        public IEnumerable<Period> GetOccurrences(IPeriod window, bool invert = false)
            => Repetition.GetPeriods(GetChanges(window), invert, window);

        public override string ToString()
            => Name;

        public static readonly Calendar Empty = new Calendar { Name = "Pusty" };

        /// <summary>
        /// The calendar's Id is assigned by this point, so it is stamped on each child before the
        /// child saves. Only sets that were loaded or assigned are saved, and their results join
        /// the calendar's result.
        /// </summary>
        protected override void OnAfterSave(Result result) {
            if(_periods != null) {
                _periods.ForEach(p => p.CalendarId = Id);
                result.Append(_periods.Save());
            }
            if(_holidays != null) {
                _holidays.ForEach(h => h.CalendarId = Id);
                result.Append(_holidays.Save());
            }
        }

        protected override void OnAfterDelete(Result result) {
            // Removes the period rows selected by this calendar's Id.
            CalendarPeriod.Select(this).Delete();
        }
    }
}
