/*
 * Records one excluded date for a calendar, linked by CalendarId; Select returns a calendar's
 * holidays ordered by date.
 */
using System;
using Worm;

namespace Lorvirix.Manufacture.Business.Schedules {
    public class CalendarHoliday : DbObject<CalendarHoliday> {

        public CalendarHoliday() {
        }

        public CalendarHoliday(DateTime date) {
            Date = date;
        }

        [DbField(FieldFlags.Id)]
        public int CalendarId { get; set; }

        [DbField]
        public DateTime Date { get; set; }

        public static DbObjectSelector<CalendarHoliday> Select(Calendar calendar)
            => Where(cp => cp.CalendarId == calendar.Id).OrderBy(cp => cp.Date);
    }
}
