/*
 * Base for records that tie a package to a work center at a point in time. A new instance takes
 * the database clock as its date. The package and work center are each held two ways: as an id,
 * which is what gets stored, and as an object that is loaded on first read and cached. Saving runs
 * the base validation first, and only if that passes does it reject a missing or unsaved work
 * center or package. Load fetches every record for one package and presets each record's cached
 * package, so reading Package afterwards needs no extra query.
 */
using System;
using System.Linq.Expressions;
using Worm;
using Worm.Ui.Core;

namespace Lorvirix.Manufacture.Business
{
    /// <summary>
    ///     Część produkcyjna modułu planowania produkcji
    /// </summary>
    public abstract class PackageIssueBase<T> : MRPBase<T>
        where T : PackageIssueBase<T>, new()
    {
        private WorkCenter _workCenter;
        private Package _package;

        #region Constructors

        protected PackageIssueBase()
        {
            Date = Factory.DbNow;
        }

        protected PackageIssueBase(Package package)
            : this()
        {
            Package = package;
        }

        #endregion Constructors

        #region Properties

        [DbField(FieldFlags.Immutable | FieldFlags.Private)]
        public int PackageId { get; set; }

        [DbField(FieldFlags.Immutable)]
        public int WorkCenterId { get; set; }

        [DbField(FieldFlags.Nullable)]
        protected int? EmployeeLaborId { get; set; }

        [DbField(FieldFlags.Nullable)]
        protected int? WorkOrderLaborId { get; set; }

        [DbField(FieldFlags.Immutable | FieldFlags.Private)]
        public DateTime Date { get; set; }

        #endregion Properties

        #region Objects

        public WorkCenter WorkCenter
        {
            // The cached object takes precedence over WorkCenterId: changing the id directly after
            // a first read leaves the old object in place, so assign through this setter instead.
            get { return _workCenter ?? (_workCenter = DbObject<WorkCenter>.Get(WorkCenterId)); }
            set
            {
                _workCenter = value;
                WorkCenterId = _workCenter?.Id ?? ZeroId;
            }
        }

        public Package Package
        {
            get { return _package ?? (_package = DbObject<Package>.Get(PackageId)); }
            set
            {
                _package = value;
                PackageId = _package?.Id ?? ZeroId;
            }
        }

        #endregion Objects

        #region Members

        protected override void OnBeforeSave(Result result)
        {
            base.OnBeforeSave(result);

            if (result.Succeed)
            {
                if ((WorkCenter == null) || WorkCenter.IsNew)
                    result.AddError("Brak wybranego stanowiska roboczego");

                if ((Package == null) || Package.IsNew)
                    result.AddError("Brak wybranej paczki");

            }
        }

        public static DbSet<T> Load(Package package)
        {
            return Where(pi => (pi.PackageId == package.Id)).OnLoad(pi => pi._package = package).Load();
        }

        #endregion Members
    }
}
