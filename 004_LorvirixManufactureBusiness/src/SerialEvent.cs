/*
 * Logs one entry in a serial's history, with a description plus who created it and when. On every
 * call, Save stamps the creator's login and the database time before the base save, so re-saving
 * an event refreshes both values; they are exposed read-only.
 */
using System;
using Worm;
using Worm.Authentication;

namespace Lorvirix.Manufacture.Business
{
    public class SerialEvent : DbObject<SerialEvent>, ICreated
    {
        #region Fields

        /// <summary>
        /// Mapped onto the CreatedBy and CreatedDate columns through these private fields, since
        /// the public properties have no setters.
        /// </summary>
        [DbField("CreatedBy", FieldFlags.ReadOnly)]
        private string _createdBy;

        [DbField("CreatedDate", FieldFlags.ReadOnly)]
        private DateTime? _createdDate;

        #endregion Fields

        #region Properties

        [DbField(FieldFlags.Immutable)]
        public int SerialId { get; set; }

        [DbField]
        public string Description { get; set; }

        private Serial _serial;

        public Serial Serial
        {
            get { return _serial ?? (_serial = DbObject<Serial>.Get(SerialId)); }
            set
            {
                _serial = value;
                SerialId = (_serial == null) ? ZeroId : _serial.Id;
            }
        }

        public DateTime? CreatedDate
        {
            get { return _createdDate; }
        }

        public string CreatedBy
        {
            get { return _createdBy; }
        }

        #endregion Properties

        #region Members

        public override Result Save()
        {
            _createdBy = Session.LoggedUser.LoginName;
            _createdDate = Factory.DbNow;

            return base.Save();
        }

        #endregion Members
    }
}
