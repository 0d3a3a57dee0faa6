/*
 * The generic base for master schedule lines. Each row belongs to one MasterSchedule and may point
 * to a parent line; it records a level, a schedule type, a date bucket, BOM ids and a supplier.
 * The plan and to-do quantities are persisted through protected members, so derived classes decide
 * how to expose them. Load returns the lines of one schedule and type and fills in each line's
 * cached schedule.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Worm;
using Hydra.Enova;

namespace Lorvirix.Manufacture.Business
{
    public class ScheduleLineBase<T> : MRPUnitItem<T> where T : ScheduleLineBase<T>, new()
    {
        protected MasterSchedule _masterSchedule;
        [DbField(Flags = FieldFlags.Indexed)]
        public int MasterScheduleId { get; set; }
        [DbField(Flags = FieldFlags.Optional | FieldFlags.Indexed)]
        public int? ParentId { get; set; }

        private DateTime _dateInterval;
        [DbField()]
        public DateTime DateInterval
        {
            get { return _dateInterval; }
            set
            {
                _dateInterval = value;
                OnPropertyChanged("DateInterval");
            }
        }


        [DbField(Flags = FieldFlags.Optional | FieldFlags.Indexed)]
        public int? CalculatedBomId { get; set; }
        [DbField(Flags = FieldFlags.Optional | FieldFlags.Indexed)]
        public int? BomId { get; set; }

        private bool _isPurchase;
        [DbField()]
        public bool IsPurchase
        {
            get { return _isPurchase; }
            // Set updates the field and passes the property name, which is presumably used for
            // change notification, as DateInterval does explicitly.
            set { Set(ref _isPurchase, value, "IsPurchase"); }
        }

        /// <summary>
        /// The field is mapped to the PlanQty column with a precision of 22 and a scale of 6, and
        /// only derived classes can reach it.
        /// </summary>
        [DbField("PlanQty", 22, 6)]
        protected decimal _planQty;

        #region Quantity

        /// <summary>
        /// This property has no DbField attribute, so it is not stored with the row.
        /// </summary>
        public decimal ToDoPlanQty { get; set; }
        [DbField(Flags = FieldFlags.Indexed)]
        public ScheduleType ScheduleType { get; set; }

        [DbField("ToDoQty", 22, 6)]
        protected decimal _toDoQty { get; set; }
        #endregion

        #region Level
        [DbField()]
        public int Level { get; set; }
        #endregion 

        [DbField(Flags = FieldFlags.Optional | FieldFlags.Indexed)]
        public int? SupplierId { get; set; }

        public static DbSet<T> Load(MasterSchedule masterSchedule, ScheduleType scheduleType)
        {
            // OnLoad puts the given schedule into each line's cache, so it does not need to be
            // fetched again by MasterScheduleId.
            return DbObject<T>.Where(msl => msl.MasterScheduleId == masterSchedule.Id && msl.ScheduleType == scheduleType)
                .OnLoad(msl => msl._masterSchedule = masterSchedule).Load();
        }
    }
}
