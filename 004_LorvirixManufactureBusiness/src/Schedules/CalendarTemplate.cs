/*
 * Holds a named weekly pattern made of CalendarEvents and produces their switch points for a
 * window and a set of skipped days. Events come from CalendarEvent.Load, which may hand back a
 * cached set shared by every instance with the same Id. Saving and deleting the template cascade
 * to its events after the template row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Worm;

namespace Lorvirix.Manufacture.Business.Schedules {
    public sealed class CalendarTemplate : DbObject<CalendarTemplate> {

        [DbField("Name", 100, FieldFlags.MasterId)]
        private string name;

        [Required, StringLength(100)]
        public string Name {
            get => name;
            set => Set(ref name, value);
        }

        private DbSet<CalendarEvent> events;

        public DbSet<CalendarEvent> Events {
            get => events ?? (events = CalendarEvent.Load(this));
            set => events = value;
        }

        public override void Clear() {
            base.Clear();
            events = null;
        }

        public IEnumerable<KeyValuePair<DateTime, bool>> GetChanges(IPeriod window, ICollection<DateTime> excludeDays) {
            if(Events == null) return Enumerable.Empty<KeyValuePair<DateTime, bool>>();
            // Points from different events are concatenated unsorted; Repetition.GetPeriods sorts
            // them later.
            return Events.SelectMany(ev => ev.GetChanges(window, excludeDays));
        }

        public override string ToString()
            => Name;

        protected override void OnAfterSave(Result result) {
            // Reading Events here loads them if needed. Each event then receives the template's
            // now-assigned Id before saving.
            Events.ForEach(ev => ev.TemplateId = Id);
            result.Append(Events.Save());
        }

        protected override void OnAfterDelete(Result result) {
            result.Append(Events.Delete());
        }
    }
}
