/*
 * Ties MRP records to an organisational unit through UnitId, which can be read either as a Role or
 * as a Unit loaded by the same id. A static default unit id, taken from the logged-on user, seeds
 * each new instance. A static adapter filter limits loaded rows to records with no unit or with
 * one of the user's units. OnAdapterCreated installs that filter and sets it again whenever a user
 * logs on or roles change.
 */
using System.Linq;
using Worm;
using Worm.Attachments;
using Worm.Authentication;
using Worm.Features;

namespace Lorvirix.Manufacture.Business
{
    public abstract class MRPUnitBase<T> : MRPBase<T> where T : MRPUnitBase<T>, new()
    {
        /// <summary>
        /// There is one copy per closed generic type, read by the _unitId initialiser at
        /// construction, so objects built before any user is logged on start with a null unit.
        /// </summary>
        static int? _defaultUserUnitId;
        int? _unitId = _defaultUserUnitId;
        private Role _unit;

        [DbField(FieldFlags.System | FieldFlags.View)]
        public int? UnitId
        {
            get => _unitId; set
            {
                _unitId = value;
                OnPropertyChanged(nameof(Unit));
            }
        }
        public Role Unit
        {
            get => _unit ?? (_unit = DbObject<Role>.Get(UnitId));
            set
            {
                _unit = value;
                UnitId = _unit?.Id ?? NullId;
                OnPropertyChanged(nameof(Unit));
            }
        }

        private Unit _businessUnit;

        public Unit BusinessUnit
        {
            get => _businessUnit ?? (_businessUnit = DbObject<Unit>.Get(UnitId));
            set
            {
                _businessUnit = value;
                if (_businessUnit != null)
                {
                    _businessUnit = value;
                    UnitId = _businessUnit.Id;
                    // Also replaces the cached Role with one obtained for the same id, so Unit and
                    // BusinessUnit describe the same record.
                    Unit = Role.GetOrCreate(UnitId);
                }
                else
                    UnitId = NullId;
                OnPropertyChanged(nameof(BusinessUnit));
            }
        }

        protected static void OnAdapterCreated()
        {
            SetUserUnitsFilter(false);
            Session.UserLoggedOn += (s, e) => SetUserUnitsFilter(true);
            Role.Changed += (s, e) => SetUserUnitsFilter(true);
        }
        private static void SetUserUnitsFilter(bool update)
        {
            var user = Session.LoggedUser;
            if (user == null)
                return;
            if (update)
                user.UpdatePermissions();
            var units = user.Units.Select(unit => (int?)unit.Id);
            // Prefers the user's current unit; otherwise it takes the first of the user's unit
            // ids, or null if the user has none.
            _defaultUserUnitId = user.CurrentUnit?.Id ?? units.FirstOrDefault();
            // Rows pass when UnitId is null (default) or is one of the user's unit ids.
            Adapter.Filter = DbObject<T>.Where((uo => uo.UnitId == default)).Or().WhereIn((uobj => uobj.UnitId), units).WhereTextWithValues;
        }

        public void SetDefaultUnit()
        {
            // Only fills an empty unit; an existing assignment is left as it is, and nothing
            // happens without a logged-on user whose current unit is set.
            if (UnitId != NullId || Session.LoggedUser == null)
                return;
            var user = Session.LoggedUser as User;
            if (user == null || user.CurrentUnit == null)
                return;
            BusinessUnit = DbObject<Unit>.Get(user.CurrentUnitId);
        }

        public override void Clear()
        {
            base.Clear();
            _unit = null;
        }

        public override Result Save()
        {
            var result = base.Save();
            SetDefaultUnit();
            return result;
        }
    }
}
