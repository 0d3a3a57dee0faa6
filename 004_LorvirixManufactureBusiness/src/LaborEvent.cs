/*
 * Records an occurrence of an Event pattern against a work order labor line. Assigning
 * WorkOrderLabor or Event copies the work center, dates and similar fields from the chosen object,
 * so a new row takes its defaults from them. Both objects are fetched by id on first read and
 * cached until Clear. Select and Load fetch the rows for one labor line or one pattern and preset
 * the cached parent on each, so no second lookup is needed.
 */
using System;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    [DbTable("LaborEvent", null, TableFlags.None)]
    public class LaborEvent : EventBase<LaborEvent>
    {
        public LaborEvent()
        {
            StartDate = FinishDate = Factory.DbNow;
        }

        [DbField(FieldFlags.Int | FieldFlags.Nullable)]
        public int? WorkOrderLaborId { get; set; }

        [DbField(FieldFlags.Int)]
        public int EventId { get; set; }

        [DbField(60, FieldFlags.Nullable)]
        public string Shift { get; set; }

        private WorkOrderLabor _workOrderLabor;

        public WorkOrderLabor WorkOrderLabor
        {
            get { return _workOrderLabor ?? (_workOrderLabor = DbObject<WorkOrderLabor>.GetOrCreate(WorkOrderLaborId)); }
            set
            {
                _workOrderLabor = value;
                if (_workOrderLabor != null)
                {
                    // When value is null, only the cache is cleared; WorkOrderLaborId keeps its
                    // old value.
                    WorkOrderLaborId = _workOrderLabor.Id;
                    WorkCenter = _workOrderLabor.WorkCenter;
                    Machine = _workOrderLabor.Machine;
                    BusinessUnit = _workOrderLabor.BusinessUnit;
                }
            }
        }

        private Event _event;

        public Event Event
        {
            get { return _event ?? (_event = DbObject<Event>.GetOrCreate(EventId)); }
            set
            {
                _event = value;
                EventId = _event?.Id ?? ZeroId;
                if (_event == null) return;
                WorkCenter = _event.WorkCenter;
                StartDate = _event.StartDate;
                FinishDate = _event.FinishDate;
                // Shortcut and Name are copied only when empty, so values already typed on the row
                // survive a change of pattern, while the dates and work center are always
                // overwritten.
                if (string.IsNullOrEmpty(Shortcut)) Shortcut = _event.Shortcut;
                if (string.IsNullOrEmpty(Name)) Name = _event.Name;
            }
        }

        protected override void OnBeforeSave(Result result)
        {
            // Temporary rows are saved without the three reference checks below.
            if (IsTemp) return;
            if ((WorkOrderLaborId ?? ZeroId) == ZeroId)
                result.AddError("Nie wybrano pozycji Rozliczenia Produkcji!");
            if (EventId == ZeroId)
                result.AddError("Nie wybrano wzorca Zdarzenia!");
            if (WorkCenterId == ZeroId)
                result.AddError("Nie wybrano Stanowiska Roboczego!");
        }

        public override void Clear()
        {
            base.Clear();
            _workOrderLabor = null;
            _event = null;
        }

        public static IDbObjectCommand<LaborEvent> Select(WorkOrderLabor workOrderLabor)
        {
            // Returns an unexecuted command so callers can refine or run it; the OnLoad hook fills
            // each row's cache with the given object.
            return DbObject<LaborEvent>.Where(sl => sl.WorkOrderLaborId == workOrderLabor.Id)
                .OnLoad(sl => sl._workOrderLabor = workOrderLabor);
        }

        public static DbSet<LaborEvent> Load(Event eventDef)
        {
            return DbObject<LaborEvent>.Where(le => le.EventId == eventDef.Id)
                .OnLoad(le => le._event = eventDef)
                .Load();
        }
    }
}
