/*
 * Defines a daily time slot inside a template, stored as a start time and a duration, with a
 * day-of-week mask and a repetition rule that expands it into switch points. EndTime is derived
 * rather than stored. Events are loaded per template through a static cache keyed by template Id.
 */
using System;
using System.Collections.Generic;
using Worm;

namespace Lorvirix.Manufacture.Business.Schedules {
    public sealed class CalendarEvent : DbObject<CalendarEvent> {

        [DbField(FieldFlags.Id)]
        public int TemplateId { get; set; }

        [DbField(nameof(StartTime))]
        private TimeSpan startTime;

        public TimeSpan StartTime {
            get => startTime;
            set {
                if(Set(ref startTime, value))
                    OnPropertyChanged(nameof(EndTime));
            }
        }

        [DbField(nameof(Duration))]
        private TimeSpan duration;

        public TimeSpan Duration {
            get => duration;
            set {
                if(Set(ref duration, value))
                    OnPropertyChanged(nameof(EndTime));
            }
        }

        /// <summary>
        /// Setting EndTime rewrites Duration. For example, start 06:00 and end set to 14:00 give
        /// 8h. Moving start to 07:00 then keeps the 8h, so EndTime becomes 15:00.
        /// </summary>
        public TimeSpan EndTime {
            get => StartTime + Duration;
            set => Duration = value - StartTime;
        }

        /// <summary>
        /// Defaults to every week and has no DbField, so it is not stored with the event.
        /// </summary>
        public Repetition Repetition { get; set; } = new WeekRepetition(1);

        [DbField]
        public DaysOfWeek DaysOfWeek { get; set; }

        public IEnumerable<KeyValuePair<DateTime, bool>> GetChanges(IPeriod window, ICollection<DateTime> excludeDays)
            => Repetition.GetChanges(this, window, excludeDays);

        public override string ToString()
            => $"{StartTime}..{EndTime}";

        private static readonly Dictionary<int, DbSet<CalendarEvent>> _eventsCache = new();

        /// <summary>
        /// The cache is static and shared by all templates. Sets for templates that are still new
        /// are loaded but not cached.
        /// </summary>
        public static new DbSet<CalendarEvent> Load(CalendarTemplate template) {
            DbSet<CalendarEvent> result;
            if(_eventsCache.TryGetValue(template.Id, out result))
                return result;
            result = Where(ev => ev.TemplateId == template.Id).Load();
            if(!template.IsNew)
                _eventsCache.Add(template.Id, result);
            return result;
        }
    }
}
