/*
 * Defines a stored event pattern that LaborEvent rows point to through EventId. Before saving, a
 * missing code or name is an error, and so is a code already used by another row, while a missing
 * work center is only a warning. Deletion is refused once any LaborEvent refers to the pattern.
 * Those referring rows are loaded on first access to LaborEvents and cached until Clear drops
 * them.
 */
using System.Linq;
using System.Linq.Expressions;
using Worm;
using Worm.Authentication;

namespace Lorvirix.Manufacture.Business
{
    [DbTable("Event", null, TableFlags.None)]
    [Permission(1020)]
    public class Event : EventBase<Event>
    {
        public Event()
        {
            StartDate = FinishDate = Factory.DbNow;
        }

        private bool _isPlanned;

        [DbField]
        public bool IsPlanned
        {
            get { return _isPlanned; }
            set
            {
                _isPlanned = value;
                OnPropertyChanged("IsPlanned");
            }
        }

        private string _category;

        [DbField]
        public string Category
        {
            get { return _category; }
            set
            {
                _category = value;
                OnPropertyChanged("Category");
            }
        }

        private DbSet<LaborEvent> _laborEvents;

        public DbSet<LaborEvent> LaborEvents
        {
            get { return _laborEvents ?? (_laborEvents = LaborEvent.Load(this)); }
        }

        protected override void OnBeforeSave(Result result)
        {
            // The uniqueness check runs only when a code is present, so an empty code yields one
            // error, not two.
            if (string.IsNullOrEmpty(Shortcut)) result.AddError("Brak kodu Zdarzenia!");
            else if (ExistsEvent(this)) result.AddError("Zdarzenie o kodzie " + Shortcut + " już istnieje!");
            if (string.IsNullOrEmpty(Name)) result.AddError("Brak nazwy Zdarzenia!");
            if (WorkCenterId == ZeroId) result.AddWarning("Nie wybrano Stanowiska Roboczego!");
        }

        protected override void OnBeforeDelete(Result result)
        {
            if (LaborEvents.Any())
                result.AddError("Wzorzec zdarzenia został użyty w realizacji produkcji!");
        }

        public static bool ExistsEvent(Event ev)
        {
            // The row's own Id is excluded, so re-saving an existing event does not find itself as
            // a duplicate.
            return Where(m => m.Shortcut == ev.Shortcut && m.Id != ev.Id).Any();
        }

        public override void Clear()
        {
            base.Clear();
            _laborEvents = null;
        }
    }
}
