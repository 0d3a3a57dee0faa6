/*
 * Implements a weekly repetition. For every calendar day that touches the window, it emits an on
 * point at day plus StartTime and an off point at day plus EndTime. A day counts only when its
 * weekday is in the event's DaysOfWeek mask and it is not excluded.
 */
using System;
using System.Collections.Generic;

namespace Lorvirix.Manufacture.Business.Schedules {
    public sealed class WeekRepetition : Repetition {

        public int EveryNWeeks { get; set; }

        public WeekRepetition(int everyNWeeks = 1) {
            // Values below 1 throw ArgumentOutOfRangeException.
            if(everyNWeeks < 1)
                throw new ArgumentOutOfRangeException(nameof(everyNWeeks));
            EveryNWeeks = everyNWeeks;
        }

        public override IEnumerable<KeyValuePair<DateTime, bool>> GetChanges(CalendarEvent evnt, IPeriod window, ICollection<DateTime> excludeDays) {
            // Counting starts at midnight of window.Start, so a day only partly inside the window
            // is included. Points may fall outside the window, and GetPeriods clips them.
            for(var date = window.Start.Date; date < window.End; date = date.AddDays(1)) {
                if(EventOccurrsInDay(evnt, date, excludeDays)) {
                    yield return new KeyValuePair<DateTime, bool>(date + evnt.StartTime, true);
                    yield return new KeyValuePair<DateTime, bool>(date + evnt.EndTime, false);
                }
            }
        }

        private static bool EventOccurrsInDay(CalendarEvent evnt, DateTime date, ICollection<DateTime> excludeDays) {
            // Normalizing to midnight lets time-of-day values match excluded dates.
            date = date.Date;
            if(excludeDays != null && excludeDays.Contains(date))
                return false;
            return DayOfWeekIsIn(date, evnt.DaysOfWeek);
        }

        private static bool DayOfWeekIsIn(DateTime date, DaysOfWeek daysOfWeek) {
            var dayOfWeek = GetDayOfWeek(date);
            // The weekday's bit must be set. Tuesday is DayOfWeek 2, giving mask 1<<2 = 4; Sunday
            // is 0, giving bit 1.
            return (daysOfWeek & dayOfWeek) == dayOfWeek;
        }

        private static DaysOfWeek GetDayOfWeek(DateTime start)
            => (DaysOfWeek)(1 << (int)start.DayOfWeek);
    }
}
