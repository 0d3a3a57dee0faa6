/*
 * Stores a schedule entry in the ScheduleEvent table, tying an event definition to a machine and
 * work center between StartDate and FinishDate. The reference properties load lazily by Id through
 * GetOrCreate. Assigning them copies data onto this row. Event copies its shortcut, name, reason
 * and planned flag. Machine sets the work center, which in turn sets UnitId, and the business
 * unit. Save sets a default unit before the base save, and OnBeforeSave reports a missing shortcut
 * or machine as errors.
 */
using System;
using Worm;

namespace Lorvirix.Manufacture.Business.Schedules {
    [DbTable("ScheduleEvent")]
    public class ScheduleEvent : MRPUnitBase<ScheduleEvent> {

        [DbField(FieldFlags.SaveNull)]
        public int? EventId { get; set; }

        private Event _event;

        public Event Event {
            get => _event ?? (_event = Event.GetOrCreate(EventId));
            set {
                _event = value;
                // Assigning null clears only the cached object; EventId and the copied fields keep
                // their values, so the getter loads again from EventId.
                if(_event != null) {
                    EventId = _event.Id;
                    Shortcut = _event.Shortcut;
                    Name = _event.Name;
                    Reason = _event.Reason;
                    Plan = _event.IsPlanned;
                }
            }
        }

        [DbField(FieldFlags.SaveNull)]
        public int? WorkCenterId { get; set; }

        private WorkCenter _workcenter;

        public WorkCenter WorkCenter {
            get => _workcenter ?? (_workcenter = WorkCenter.GetOrCreate(WorkCenterId));
            set {
                _workcenter = value;
                if(_workcenter != null) {
                    WorkCenterId = _workcenter.Id;
                    UnitId = _workcenter.UnitId;
                } else
                    WorkCenterId = NullId;
            }
        }

        [DbField(FieldFlags.SaveNull)]
        public int? MachineId { get; set; }

        private Machine _machine;

        public Machine Machine {
            get => _machine ?? (_machine = Machine.GetOrCreate(MachineId));
            set {
                _machine = value;
                if(_machine != null) {
                    MachineId = _machine.Id;
                    // This goes through the WorkCenter setter, so WorkCenterId and UnitId follow
                    // the machine's work center. A machine without a work center leaves
                    // WorkCenterId as NullId.
                    WorkCenter = _machine.WorkCenter;
                    BusinessUnit = _machine.BusinessUnit;
                }
            }
        }

        /// <summary>
        /// The property is stored in the ShortName column.
        /// </summary>
        [DbField("ShortName", 120)]
        public string Shortcut { get; set; }

        [DbField(120)]
        public string Name { get; set; }

        [DbField(int.MaxValue, FieldFlags.SaveNull)]
        public string Description { get; set; }

        [DbField]
        public bool Plan { get; set; }

        [DbField(int.MaxValue, FieldFlags.SaveNull)]
        public string Reason { get; set; }

        [DbField]
        public DateTime StartDate { get; set; }

        [DbField]
        public DateTime FinishDate { get; set; }

        [DbField]
        public int? TypeId { get; set; }

        /// <summary>
        /// Problems are added to result as errors rather than thrown.
        /// </summary>
        protected override void OnBeforeSave(Result result) {
            if(string.IsNullOrEmpty(Shortcut))
                result.AddError("Brak kodu zdarzenia harmonogramu!");
            if(MachineId == ZeroId)
                result.AddError("Brak Maszyny dla zdarzenia harmonogramu " + Shortcut);
        }

        public override Result Save() {
            // The default unit is set before base.Save writes the row.
            SetDefaultUnit();
            return base.Save();
        }
    }
}
