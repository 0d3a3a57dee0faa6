/*
 * Location models a named storage place inside a store and tracks the stock held there and the
 * operations that touch it. Move takes a lot quantity out of a source location, puts it into a
 * target location and records a LocationOperation, and each step runs only if the ones before it
 * succeeded. Saving checks that the shortcut is unique within the store and that a machine is
 * chosen for machine-type locations. Deleting a location then deletes its stock rows and
 * operations. LocationModule registers the tables and makes sure a system location exists when the
 * module initialises.
 */
namespace Lorvirix.Manufacture.Location
{
    using Hydra.Core;
    using Hydra.Enova;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using Lorvirix.Manufacture.Business;
    using Worm;
    using Worm.Features;

    public class Location : DbObject<Location>, IFeaturable
    {
        /// <summary>
        /// Persisted under the "StockType" column but read through the StockType property, which
        /// replaces None with a fallback value.
        /// </summary>
        [DbField("StockType")]
        private StockIssueType _stockType;

        public Location() {
        }
        [DbField(FieldFlags.Required)]
        public string Shortcut { get; set; }

        [DbField(FieldFlags.Required | FieldFlags.Nullable)]
        public int? StoreId { get; set; }

        [DbField]
        public bool IsDisabled { get; set; }

        [DbField(FieldFlags.Required)]
        public bool IsSystem { get; set; }

        [DbField]
        public LocationType Type { get; set; }

        [DbField(FieldFlags.Nullable)]
        public int? EntityId { get; set; }

        /// <summary>
        /// An unset (None) issue type falls back to Stock.IssueMethod on first read, and that
        /// value is then kept in the field, so a later save stores the fallback.
        /// </summary>
        public StockIssueType StockType {
            get {
                if (this._stockType == StockIssueType.None) {
                    this._stockType = Stock.IssueMethod;
                }
                return this._stockType;
            }
            set {
                this._stockType = value;
            }
        }

        /// <summary>
        /// Builds an unexecuted query. It is used both to load Stocks and to bulk-delete stock rows
        /// in OnAfterDelete.
        /// </summary>
        public IDbObjectCommand<Stock> StocksCommand => Stock.Where(ls => ls.LocationId == this.Id);

        private DbSet<Stock> _stocks;
        /// <summary>
        /// Loaded once on first access and cached on this instance, so stock rows added later
        /// through other objects do not appear here.
        /// </summary>
        public DbSet<Stock> Stocks => this._stocks ?? (this._stocks = this.StocksCommand.Load());

        /// <summary>
        /// Matches operations in both directions: where this location is the source and where it is
        /// the target.
        /// </summary>
        public IDbObjectCommand<LocationOperation> OperationsCommand => DbObject<LocationOperation>.Where(lo => (lo.SourceLocationId == this.Id)
                || (lo.TargetLocationId == this.Id));

        private DbSet<LocationOperation> _operations;
        public DbSet<LocationOperation> Operations => this._operations ?? (this._operations = this.OperationsCommand.Load());

        public Store Store {
            // Setting a null store writes DbObject.ZeroId into StoreId, not null.
            get => DbObject<Store>.GetOrCreate(this.StoreId);
            set => this.StoreId = value != null ? value.Id : DbObject.ZeroId;
        }

        /// <summary>
        /// True only for Fifo and Lifo. Because it reads StockType, it can trigger the None
        /// fallback.
        /// </summary>
        public bool UseQueue => ((this.StockType == StockIssueType.Fifo) || (this.StockType == StockIssueType.Lifo));

        public override string ToString() => this.Shortcut;

        /// <summary>
        /// Includes changes to features. Reading Features creates an empty FeatureSet if none
        /// exists yet.
        /// </summary>
        public override bool IsChanged => base.IsChanged || this.Features.Any(f => f.IsChanged);

        /// <summary>
        /// Searches the in-memory cache first, ignoring case. If nothing is found there, it falls
        /// back to a database query using plain equality on Shortcut.
        /// </summary>
        public static Location Get(string shortcut) => DbObject<Location>.GetCached(loc => string.Equals(shortcut, loc.Shortcut, StringComparison.InvariantCultureIgnoreCase))
                ?? Get(ld => ld.Shortcut == shortcut);

        /// <summary>
        /// A missing shortcut yields a new, unsaved Location with no store set, so the caller must
        /// Save it.
        /// </summary>
        public static Location GetOrCreate(string shortcut)
        {
            var location = Get(shortcut);
            if (location is null)
            {
                location = new Location() { Shortcut = shortcut };
            }
            return location;
        }

        /// <summary>
        /// A null source means stock is only added and a null target means it is only removed. For
        /// example, quantity 5 adds -5 at the source and +5 at the target, and the operation is
        /// recorded only after both adjustments succeed.
        /// </summary>
        public static Result Move(Location source, Location target, ILot lot, double quantity, Employee employee = null, DateTime? date = null, IEnumerable<KeyValuePair<string, object>> features = null)
        {
            var result = new Result();
            if (!(source is null))
            {
                result.Append(Stock.Add(source, lot, -quantity));
            }
            if (result.Succeed && !(target is null))
            {
                result.Append(Stock.Add(target, lot, quantity));
            }
            if (result.Succeed)
            {
                result.Append(LocationOperation.Add(source, target, lot, quantity, employee, date, features));
            }
            return result;
        }

        protected override void OnBeforeSave(Result result)
        {
            if (this.IsNew)
            {
                // The uniqueness check runs only for new records and compares Shortcut together
                // with StoreId, so the same shortcut may exist in another store.
                var exist = Get(lc => (lc.Shortcut == this.Shortcut) && (lc.StoreId == this.StoreId));
                if (exist != null)
                {
                    result.AddError("Kod lokalizacji jest unikalny dla magazynu.");
                }
            }
            // Only Machine locations keep an EntityId, and for them a null or zero id is an error.
            // Any other type has the id cleared.
            if (this.Type != LocationType.Machine)
            {
                this.EntityId = null;
            }
            else
            {
                if (this.EntityId == null || this.EntityId == DbObject.ZeroId)
                {
                    result.AddError("Nie wybrano maszyny.");
                }
            }
            base.OnBeforeSave(result);
        }

        protected override void OnAfterDelete(Result result)
        {
            // Dependent rows are removed only after the base delete has run.
            base.OnAfterDelete(result);
            this.StocksCommand.Delete();
            this.OperationsCommand.Delete();
        }

        public static Location GetOrCreateSystem()
        {
            // Takes any location flagged IsSystem. If none exists it returns an unsaved instance,
            // which LocationModule.Init saves.
            var sysLocation = Get(lc => lc.IsSystem);
            if (sysLocation is null)
            {
                sysLocation = new Location
                {
                    IsSystem = true,
                    Shortcut = "Nierozłożone"
                };
            }

            return sysLocation;
        }

        /// <summary>
        /// Issues each BOM lot issue out of the location named by its shortcut. Issues whose
        /// shortcut matches no location are skipped. The results of the moves are collected, so a
        /// failed stock deduction or operation record fails the whole call.
        /// </summary>
        public static Result MoveIssued(IEnumerable<BOMLine> bomLines)
        {
            var result = new Result();
            foreach (var item in bomLines)
            {
                foreach (var issue in item.LotIssues)
                {
                    var loc = Get(issue.LocationShortcut);
                    if (!(loc is null))
                    {
                        // With a null target, Move only deducts stock and records an outcome
                        // operation.
                        result.Append(Move(loc, null, issue.LotGroup, (double)issue.Quantity));
                    }
                }
            }
            return result;
        }

        public FeatureSet Features
        {
            get
            {
                // The FeatureSet is created lazily, and its context is reset to this object on
                // every read.
                if (this._features == null)
                    this._features = new FeatureSet(this);
                this._features.SetContext(this);
                return this._features;
            }
        }

        private FeatureSet _features;
    }

    public class LocationModule : WormModule
    {
        public LocationModule()
        {
            // Registers StandModule as a sub-module, so the stand tables come with this module.
            RegisterModules(new StandModule());
        }

        public override IEnumerable<TableAdapter> RegisteredAdapters
        {
            get
            {
                yield return Location.Adapter;
                yield return LocationOperation.Adapter;
                yield return Stock.Adapter;
            }
        }

        protected override Result Init()
        {
            // The system location is ensured and saved before the base initialisation runs.
            var sysLocation = Location.GetOrCreateSystem();
            if (sysLocation.IsNew)
            {
                sysLocation.Save();
            }
            return base.Init();
        }
    }
}
