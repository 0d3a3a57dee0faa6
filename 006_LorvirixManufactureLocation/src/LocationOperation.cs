/*
 * LocationOperation records that a quantity of a lot moved into a location, out of one, or between
 * two locations. The operation type is derived from which location id is null. Add builds the
 * record, applies an optional date and feature values, and saves it. Before saving, the code
 * requires at least one location and stamps the logged-in user on new rows. Features are saved
 * after the row and deleted after the row is deleted.
 */
namespace Lorvirix.Manufacture.Location
{
    using Hydra.Core;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Lorvirix.Manufacture.Business;
    using Worm;
    using Worm.Authentication;

    public class LocationOperation : OperationBase<LocationOperation>
    {
        public LocationOperation() { }
        /// <summary>
        /// Used by Add. The base constructor sets Quantity and defaults Date to Factory.DbNow. The
        /// lot's shortcut and article id are copied, so the record does not keep a reference to the
        /// lot.
        /// </summary>
        private LocationOperation(Location source, Location target, ILot lot, double quantity, Employee employee)
            : base(quantity)
        {
            SourceLocationId = source?.Id;
            TargetLocationId = target?.Id;

            Ware = lot.Shortcut;
            ArticleId = lot.ArticleId;
            Employee = employee;
        }

        [DbField(FieldFlags.Required)]
        public string Ware { get; set; }

        [DbField(FieldFlags.Required)]
        public int ArticleId { get; set; }

        [DbField(FieldFlags.Required | FieldFlags.Nullable)]
        public int? SourceLocationId;

        [DbField(FieldFlags.Required | FieldFlags.Nullable)]
        public int? TargetLocationId;

        Location _targetLocation;
        public Location TargetLocation {
            // The location is looked up by id on first read and then cached. A null assignment
            // stores DbObject.NullId.
            get => this._targetLocation ?? (this._targetLocation = Location.Get(this.TargetLocationId));
            set {
                this._targetLocation = value;
                this.TargetLocationId = this._targetLocation == null ? DbObject.NullId : this._targetLocation.Id;
            }
        }
        Location _sourceLocation;
        public Location SourceLocation {
            get => this._sourceLocation ?? (this._sourceLocation = Location.Get(this.SourceLocationId));
            set {
                this._sourceLocation = value;
                this.SourceLocationId = this._sourceLocation == null ? DbObject.NullId : this._sourceLocation.Id;
            }
        }

        [DbField(FieldFlags.Required | FieldFlags.Nullable)]
        public int? EmployeeId { get; set; }

        public T GetUser<T>() where T : UserBase<T>, new() => DbObject<T>.Get(this.UserId);

        private Employee _employee;
        /// <summary>
        /// A missing source means Income even when the target is also missing, a missing target
        /// means Outcome, and having both means Shift. For example, Move(null, loc, ...) is
        /// recorded as Income.
        /// </summary>
        public OperationType Type {
            get {
                if (this.SourceLocationId == null)
                {
                    return OperationType.Income;
                }
                else if (this.TargetLocationId == null)
                {
                    return OperationType.Outcome;
                }
                else
                {
                    return OperationType.Shift;
                }
            }
        }

        public Employee Employee {
            get => this._employee ?? (this._employee = Employee.Get(this.EmployeeId));
            set {
                this._employee = value;
                this.EmployeeId = this._employee == null ? DbObject.NullId : this._employee.Id;
            }
        }

        protected override void OnBeforeSave(Result result)
        {
            base.OnBeforeSave(result);

            // An operation with neither location fails validation. This is the only case where
            // Type would be misleading.
            if ((this.SourceLocationId == null) && (this.TargetLocationId == null))
            {
                result.AddError("Musi być określona przynajmniej jedna lokalizacja");
            }
            if (this.IsNew)
            {
                // On new rows the logged-in session user always overwrites UserId. Date is filled
                // only when it is still DateTime.MinValue, which happens with the parameterless
                // constructor.
                this.UserId = Session.LoggedUser.Id;
                if (this.Date == DateTime.MinValue)
                {
                    this.Date = Factory.DbNow;
                }
            }
        }
        protected void DeleteFeatures(Result result)
        {
            result.Append(this.Features.Delete());
        }

        public static Result Add(Location source, Location target, ILot lot, double quantity, Employee employee = null, DateTime? date = null, IEnumerable<KeyValuePair<string, object>> features = null)
        {
            var operation = new LocationOperation(source, target, lot, quantity, employee);
            if (date != null)
            {
                operation.Date = date.Value;
            }
            if (features != null)
            {
                // Feature entries with an empty key or a null value are skipped and never stored.
                features.Where(f => !string.IsNullOrEmpty(f.Key) && (f.Value != null))
                        .ForEach(f => operation.Features[f.Key].SetValue(f.Value));
            }
            return operation.Save();
        }

        protected override void OnAfterSave(Result result)
        {
            // Features are saved after the row itself, because SaveFeatures stamps them with this
            // row's Id.
            this.SaveFeatures(result);
            base.OnAfterSave(result);
        }
        protected override void OnAfterDelete(Result result)
        {
            this.DeleteFeatures(result);
            base.OnAfterDelete(result);
        }

    }
}
