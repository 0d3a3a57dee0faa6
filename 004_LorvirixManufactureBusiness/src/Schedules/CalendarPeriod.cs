/*
 * Represents a dated span of a calendar that applies one template; a null StartDate or EndDate is
 * an open end and is stored as null. Template loads lazily from TemplateId, and assigning it keeps
 * TemplateId in step.
 */
using System;
using Worm;

namespace Lorvirix.Manufacture.Business.Schedules {
    public sealed class CalendarPeriod : DbObject<CalendarPeriod> {

        [DbField(FieldFlags.Id)]
        public int CalendarId { get; set; }

        [DbField("StartDate", FieldFlags.SaveNull)]
        private DateTime? _startDate;

        public DateTime? StartDate {
            get => _startDate;
            // The setter keeps only the date part, so 15:30 on a day is stored as midnight of that
            // day. The constructor writes the fields directly and does not pass through this
            // setter.
            set => Set(ref _startDate, value?.Date);
        }

        [DbField("EndDate", FieldFlags.SaveNull)]
        private DateTime? _endDate;

        public DateTime? EndDate {
            get => _endDate;
            set => Set(ref _endDate, value?.Date);
        }

        [DbField(FieldFlags.MasterId)]
        public int TemplateId { get; set; }

        private CalendarTemplate _template;

        public CalendarTemplate Template {
            get => _template ?? (_template = DbObject<CalendarTemplate>.Get(TemplateId));
            set {
                // TemplateId follows only when Set reports a change; a null template sets ZeroId.
                if(Set(ref _template, value))
                    TemplateId = _template?.Id ?? ZeroId;
            }
        }

        public CalendarPeriod() {
        }

        public CalendarPeriod(IPeriod period, CalendarTemplate template) : this(period.Start, period.End, template) {
        }

        public CalendarPeriod(DateTime? startDate, DateTime? endDate, CalendarTemplate template) {
            _startDate = startDate;
            _endDate = endDate;
            // Assigned through the property so TemplateId is filled from the template.
            Template = template;
        }

        public override string ToString()
            => $"{StartDate:d}..{EndDate:d}";

        public static DbObjectSelector<CalendarPeriod> Select(Calendar calendar)
            => Where(cp => cp.CalendarId == calendar.Id).OrderBy(cp => cp.StartDate);
    }
}
