/*
 * Models one package of uniform goods moving through production, stored as a database row linked
 * to a work order line, a work center and the routing line it was created from. `Generate` splits
 * a routing line's unpacked planned quantity into packages. `Issue` and `Read` each save a new
 * labor record and then a child record that points to it. Related objects and child collections
 * are loaded lazily by id and cached in private fields; the `Load` overloads fill those caches up
 * front. Saving the package assigns its id to every loaded child and saves them too, so children
 * added in memory are stored only when the package is saved.
 */
using System;
using Worm;
using Hydra.Enova;

namespace Lorvirix.Manufacture.Business {
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Paczka jednorodnego towaru użyta do produkcji
    /// </summary>
    [Serializable, DbTable]
    public class Package : MRPBase<Package>, IEditable {
        #region Fields

        /// <summary>
        /// Caches for the related objects and child collections below; each is filled the first
        /// time its property is read, or up front by the static `Load` overloads.
        /// </summary>
        private WorkOrderLine _workOrderLine;
        private WorkCenter _workCenter;
        private RoutingLine _parent;
        private DbSet<PackageIssue> _issues;
        private DbSet<PackageRead> _readings;
        private DbSet<PackageItem> _items;

        
        #endregion

        #region Constructors

        /// <summary>
        /// New packages default to the routing type, which `OnBeforeSave` checks for its three
        /// required ids.
        /// </summary>
        public Package() { Type = PackageType.Routing; }

        /// <summary>
        /// Chains to the default constructor first, so the given type replaces the routing default.
        /// </summary>
        public Package(PackageType type) : this() { Type = type; }
        
        /// <summary>
        /// Assigns through the `Parent` setter, so the work order line, the work center and their
        /// ids are copied from the routing line as well.
        /// </summary>
        public Package(RoutingLine routingLine, decimal quantity) : this() {
            Parent = routingLine;
			Quantity = quantity;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Pełny ciąg znaków identyfikujący paczkę 
        /// </summary>
        [DbField(FieldFlags.Index | FieldFlags.Required)]
        public string Shortcut { get; set; }

        /// <summary>
        /// Ilość w paczce
        /// </summary>
        [DbField(20, 4, FieldFlags.Required)]
        public decimal Quantity { get; set; }

        /// <summary>
        /// Rodzaj paczki
        /// </summary>
        [DbField(FieldFlags.Required)]
        public PackageType Type { get; set; }

        [DbField()]
        public int WorkOrderLineId { get; set; }

        [DbField()]
        public int WorkCenterId { get; set; }

        [DbField()]
        public int RoutingLineId { get; set; }

        /// <summary>
        /// Waga paczki
        /// </summary>
        [DbField(20, 4)]
        public decimal Weight { get; set; }

        /// <summary>
        /// Pozycja zlecenia produkcyjnego
        /// </summary>
        public WorkOrderLine WorkOrderLine {
            // On first read the related row is fetched by `WorkOrderLineId` and cached; later id
            // changes are not seen until the setter or `Parent` replaces the cache.
            get { return this._workOrderLine ?? (this._workOrderLine = DbObject<WorkOrderLine>.Get(this.WorkOrderLineId)); }
            set {
                this._workOrderLine = value;
                // A null value resets the id to the zero id, which `OnBeforeSave` treats as
                // missing for routing packages.
                this.WorkOrderLineId = this._workOrderLine?.Id ?? DbObject.ZeroId;
                this.OnPropertyChanged(nameof(this.WorkOrderLine));
            }
        }

        /// <summary>
        /// Stanowisko, w którym znajduje się paczka
        /// </summary>
        public WorkCenter WorkCenter {
            get { return this._workCenter ?? (this._workCenter = DbObject<WorkCenter>.Get(this.WorkCenterId)); }
            set {
                this._workCenter = value;
                this.WorkCenterId = this._workCenter?.Id ?? DbObject.ZeroId;
            }
        }
        
        /// <summary>
        /// Pozycja obiegu produkcyjnego stanowiąca źródło utworzenia paczki
        /// </summary>
        public RoutingLine Parent {
            // Fetched by `RoutingLineId` on first read and cached like the other related objects.
            get => 
                this._parent ?? (this._parent = DbObject<RoutingLine>.Get(this.RoutingLineId));
            set {
                this._parent = value;
                // Going through the `WorkOrderLine` and `WorkCenter` setters keeps both cached
                // objects and their ids in step with the new parent.
                if (this._parent != null) {
                    this.RoutingLineId = this._parent.Id;
                    this.WorkOrderLine = this._parent.WorkOrderLine;
                    this.WorkCenter = this._parent.WorkCenter;
                } else {
                    // Clearing the parent zeroes all three ids; only the work order line cache is
                    // reset here.
                    this._workOrderLine = null;
                    this.WorkOrderLineId = this.WorkCenterId = this.RoutingLineId = DbObject.ZeroId;
                }
                this.OnPropertyChanged(nameof(this.Parent));
            }
        }

        /// <summary>
        /// Wydania paczki
        /// </summary>
        public DbSet<PackageIssue> Issues => 
            this._issues ?? (this._issues = PackageIssueBase<PackageIssue>.Load(this));

        /// <summary>
        /// Odczyty paczki
        /// </summary>
        public DbSet<PackageRead> Readings => 
            this._readings ?? (this._readings = PackageIssueBase<PackageRead>.Load(this));

        public DbSet<PackageItem> Items => 
            this._items ?? (this._items = PackageItem.Load(this));

        public int ReadCount => this.Readings.Count;

        public int IssueCount => this.Issues.Count;

        /// <summary>
        /// Next number for the generated shortcut: the highest Id plus one, or 1 when the table is
        /// empty, because the provider's null function turns a NULL MAX into 0.
        /// </summary>
        protected int LastId => DbObject<Package>
            .All()
            .GetScalar<int>($"{DbObject<Package>.Provider.IsNullFunction}(MAX(Id), 0) + 1");

        #endregion

        #region Events

        protected override void OnBeforeSave(Result result) {
            // A shortcut is generated only for a new package with a blank shortcut while the
            // result has no errors. Example: a highest Id of 12 gives "13/", then the two-digit
            // created year, "/", then the work center shortcut.
            if (this.IsNew && result.Succeed && this.Shortcut.IsNullOrWhiteSpace())
                this.Shortcut = TypeHelper.Format(this, "{LastId}/{CreatedDate:yy}/{WorkCenter.Shortcut}");
            // Only routing packages must carry a work order line, a work center and a routing
            // line; each zero id adds a required-field error.
            if (this.Type == PackageType.Routing) {
                if (this.WorkOrderLineId == DbObject.ZeroId)
                    result.AddError(String.Format(Worm.Resource.Strings.FieldIsRequired, nameof(this.WorkOrderLineId)));
                if (this.WorkCenterId == DbObject.ZeroId)
                    result.AddError(String.Format(Worm.Resource.Strings.FieldIsRequired, nameof(this.WorkCenterId)));
                if (this.RoutingLineId == DbObject.ZeroId)
                    result.AddError(String.Format(Worm.Resource.Strings.FieldIsRequired, nameof(this.RoutingLineId)));
            }

            // The base save runs after these checks, so it sees any errors they added.
            base.OnBeforeSave(result);
        }

        /// <summary>
        /// The base save runs first so that `this.Id` holds the saved id. Reading each collection
        /// loads it if needed; every child then gets that id and is saved, and each outcome is
        /// appended to `result`.
        /// </summary>
        protected override void OnAfterSave(Result result) {
            base.OnAfterSave(result);
            Readings.ForEach(r => r.PackageId = this.Id);
            result.Append(Readings.Save());
            Issues.ForEach(r => r.PackageId = this.Id);
            result.Append(Issues.Save());
            Items.ForEach(i => i.PackageId = this.Id);
            result.Append(this.Items.Save());
        }

        /// <summary>
        /// The work order line's package cache is cleared even when the delete failed; readings and
        /// issues are deleted only on success.
        /// </summary>
        protected override void OnAfterDelete(Result result) {
            base.OnAfterDelete(result);
            this.WorkOrderLine.ClearPackageCache();
            if (result.Succeed) {
                this.Readings.Delete();
                this.Issues.Delete();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Generuje paczki dla pozycji obiegu
        /// </summary>
        /// <param name="routingLine">Pozycja obiegu</param>
        /// <param name="batches">Ilość sztuk wsadu (jeżeli Null to wartość Wsad z pozycji obiegu)</param>
        public static Result Generate(RoutingLine routingLine, int? batches = null) {
            // Example: PlanQty 100, existing packages totalling 30 and a batch of 25 leave 70 to
            // pack, which the loop splits into packages of 25, 25 and 20.
            var result = new Result();
            // An explicit `batches` value overrides the routing line's transfer batch; a zero
            // batch is rejected so the loop below can always finish.
            decimal batch = batches ?? routingLine.TransferBatch;
            if (batch == 0) 
                return result.AddError($"Niewprowdzona ilość wsadu jednostki transportowej dla {routingLine.Shortcut}");
            var workOrderLine = routingLine.WorkOrderLine;
            // Packages are reloaded first so the sum reflects what is already stored, and a second
            // call does not pack the same quantity twice.
            routingLine.Packages.Reload();
            decimal packageQty = workOrderLine.PlanQty - routingLine.Packages.Sum(tl => tl.Quantity);
            if (packageQty <= 0)
                return result;
            // The loop stops at the first failed save. A package is added to the in-memory list
            // only if its save succeeded.
            while(packageQty > 0 && result.Succeed) {
                var pkgQty = packageQty > batch ? batch : packageQty;
                var package = new Package(routingLine, pkgQty);
                result.Append(package.Save());
                if(result.Succeed)
                    routingLine.Packages.Add(package);
                packageQty -= pkgQty;
            }
            if(result.Succeed) {
                result.AddInfo($"Wygenerowano paczki dla {workOrderLine}");
                workOrderLine.ClearPackageCache();
            }

            return result;
        }

        /// <summary>
        /// Wydanie paczki do routingu
        /// </summary>
        /// <param name="employee">Pracownik</param>
        /// <param name="routing">Kolejny proces routingu</param>
        /// <param name="date">Data operacji wydania</param>
        public Result Issue(Employee employee, RoutingLine routing, DateTime date, decimal? quantity = null, decimal? scrapQty = null) {
            // A null routing line falls back to the package's own parent, and a null quantity
            // falls back to the whole package quantity.
            RoutingLine rl = routing ?? this.Parent;
            decimal qty = quantity ?? this.Quantity;
            WorkOrderLabor workOrderLabor = this.CreateWoLabor(date, rl, qty, scrapQty);
            var el = new EmployeeLabor {
                WorkOrderLabor = workOrderLabor,
                WorkCenter = workOrderLabor.WorkCenter,
                Employee = employee,
                StartDate = date,
                Quantity = qty,
                ScrapQty = scrapQty.GetValueOrDefault()
            };
            // The employee labor is saved as part of the work order labor. The issue record is
            // created only after that save succeeds, because it refers to the employee labor.
            workOrderLabor.EmployeeLabors.Add(el);
            var result = workOrderLabor.Save();
            if (result.Succeed) {
                var issue = new PackageIssue(this, el);
                result.Append(issue.Save());
                if (result.Succeed)
                    this.Issues.Add(issue);
            }

            return result;
        }

        /// <summary>
        /// Builds an unsaved labor record for this package's work order line. The unit comes from
        /// the routing line, and a null scrap quantity becomes 0.
        /// </summary>
        private WorkOrderLabor CreateWoLabor(DateTime date, RoutingLine routingLine, decimal laborQty, decimal? scrapQty = null) {
            return new WorkOrderLabor {
                WorkOrderLine = this.WorkOrderLine,
                RoutingLine = routingLine,
                LaborQty = laborQty,
                ScrapQty = scrapQty.GetValueOrDefault(),
                Um = routingLine.Um,
                StartDate = date
            };
        }

        /// <summary>
        /// Odczyt paczki na stanowisku
        /// </summary>
        /// <param name="workCenter">Stanowisko na którym odczytywana jest paczka</param>
        /// <param name="date">Data operacji odczytu</param>
        public Result Read(WorkCenter workCenter, DateTime date) {
            Result result = new Result();
            RoutingLine rl = this.Parent;
            // The parent routing line is used when its work center matches. Otherwise the first
            // child routing line at that work center is used, and an error is returned if none
            // exists.
            if (rl.WorkCenterId != workCenter.Id)
                rl = rl.RoutingChildren.FirstOrDefault(rl1 => rl1.WorkCenterId == workCenter.Id);
            if (rl == null)
                return result.AddError("Nie znalezniono procesu dla stanowiska " + workCenter.Name);
            // A reading always books the whole package quantity with no scrap.
            WorkOrderLabor workOrderLabor = this.CreateWoLabor(date, rl, this.Quantity);
            result.Append(workOrderLabor.Save());
            if (result.Succeed) {
                var reading = new PackageRead(this, date, workOrderLabor);
                result.Append(reading.Save());
                if (result.Succeed)
                    this.Readings.Add(reading);
            }

            return result;
        }

        public static Package GetOrCreate(string shortcut) {
            // Looks the package up by its exact shortcut; the create-or-get behaviour is the data
            // layer's own.
            return DbObject<Package>.GetOrCreate(p => p.Shortcut == shortcut);
        }

        public void AddItem(LotGroup lot, Article article, double quantity) {
            var newItem = new PackageItem(this) {
                Lot = lot,
                Article = article,
                Quantity = quantity
            };
            // The item is only added to the in-memory collection; it is stored when the package is
            // saved, through `OnAfterSave`.
            this.Items.Add(newItem);
        }

        #endregion

        #region Static

        /// <summary>
        /// Presets each loaded package's work order line cache with the given object, so reading it
        /// later does not fetch it again.
        /// </summary>
        public static DbSet<Package> Load(WorkOrderLine workOrderLine) {
            return DbObject<Package>
                .Where(line => line.WorkOrderLineId == workOrderLine.Id)
                .OnLoad(p => p._workOrderLine = workOrderLine)
                .Load();
        }
        public static DbSet<Package> Load(RoutingLine routingLine) {
            return DbObject<Package>
                .Where(tr => tr.RoutingLineId == routingLine.Id)
                .OnLoad(p => {
                    // Both caches are preset from the routing line, so `Parent` and
                    // `WorkOrderLine` need no further queries.
                    p._parent = routingLine;
                    p._workOrderLine = routingLine.WorkOrderLine;
                })
                .Load();
        }
        #endregion
    }
}
