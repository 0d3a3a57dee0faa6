/*
 * Serves as a base for unit-scoped event records with a work center, an optional machine, a
 * reason, start and finish dates and an optional event time. Only the Id fields are persisted.
 * WorkCenter and Machine load lazily from those Ids and cache the result. Their setters keep the
 * Ids in step and raise change notifications. Clear drops the caches so the next read reloads from
 * the Ids.
 */
using System;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    public abstract class EventBase<T> : MRPUnitObject<T> where T : EventBase<T>, new()
    {
        #region fields

        private DateTime _startDate;
        private DateTime _finishDate;
        private WorkCenter _workcenter;
        private Machine _machine;

        #endregion

        #region ctro

        protected EventBase()
        {

        }
        #endregion

        #region properties

        [DbField(FieldFlags.NotNull | FieldFlags.Indexed)]
        public int WorkCenterId { get; set; }

        [DbField(FieldFlags.Optional | FieldFlags.Indexed)]
        public int? MachineId { get; set; }

        [DbField(int.MaxValue, FieldFlags.Optional)]
        public string Reason { get; set; }

        [DbField]
        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                // The notification names the property as text, so renaming the property means
                // updating this string too.
                _startDate = value;
                OnPropertyChanged("StartDate");
            }
        }

        [DbField]
        public DateTime FinishDate
        {
            get => _finishDate;
            set
            {
                _finishDate = value;
                OnPropertyChanged("FinishDate");
            }
        }

        [DbField(FieldFlags.Optional)]
        public TimeSpan? EventTime { get; set; }

        public WorkCenter WorkCenter
        {
            // Loaded by WorkCenterId on first read and cached until Clear or a new assignment.
            get => _workcenter ?? (_workcenter = DbObject<WorkCenter>.GetOrCreate(WorkCenterId));
            set
            {
                _workcenter = value;

                if (_workcenter != null)
                {
                    WorkCenterId = _workcenter.Id;
                    // Keeps the record's unit in step with its work center. Assigning null resets
                    // only WorkCenterId and leaves UnitId as it was.
                    UnitId = _workcenter.UnitId;
                    OnPropertyChanged("Unit");
                }
                else
                {
                    WorkCenterId = ZeroId;
                }

                OnPropertyChanged("WorkCenter");
            }
        }

        public Machine Machine
        {
            // MachineId may be null. Whatever GetOrCreate returns is cached until Clear or a new
            // assignment.
            get => _machine ?? (_machine = DbObject<Machine>.GetOrCreate(MachineId));
            // Assigning null clears MachineId, so no machine is stored.
            set
            {
                _machine = value;
                if (_machine != null )
                {
                    MachineId = _machine.Id;
                }
                else
                {
                    MachineId = null;
                }
                    
                OnPropertyChanged("Machine");
            }
        }
        #endregion

        #region methods

        public override void Clear()
        {
            // Dropping the cached objects makes the next read load them again from the stored Ids.
            base.Clear();
            _workcenter = null;
            _machine = null;
        }
        #endregion
    }
}
