/*
 * Stores a production machine that belongs to a work center and carries its own cost rates, an
 * optional own calendar and lazily loaded related sets (norms, labors, schedules). Each related
 * object is loaded on first access and cached in a private field, and Clear drops every cache so
 * the next access reloads it. Save writes the machine first and then re-stamps and saves its
 * process norms. Validation before save checks the code, name and work center, and deletion is
 * refused while norms or labors reference the machine. CopyMachine clones a machine under a free
 * shortcut, copies its features, saves it and reloads it.
 */
using System;
using System.Linq;
using Lorvirix.Manufacture.Business.Schedules;
using Worm;
using Worm.Authentication;
using Worm.Ui.Core;

namespace Lorvirix.Manufacture.Business {
	[DbTable("Machine")]
	[Permission(Permission.Machines)]
	public class Machine : MRPUnitObject<Machine> {

		private WorkCenter _workCenter;
		private decimal _setupCost;
		private decimal _laborCost;
		private decimal _fixedCost;
		private decimal _variableCost;
		private Calendar _calendar;
		private DbSet<Norm> _processNorms;
		private DbSet<Norm> _routingProcessNorms;
		private DbSet<WorkOrderLabor> _labors;
		private DbSet<EmployeeLabor> _employeeLabors;
		private DbSet<Schedule> _schedules;
		private DbSet<Schedule> _unfinishedSchedules;

		[DbField(FieldFlags.NotEmpty)]
		public int WorkCenterId { get; set; }
		/// <summary>
		/// When Set reports no change, nothing else runs. Assigning a work center overwrites the
		/// machine's four cost rates and business unit with the work center's values. Assigning
		/// null only resets the id to ZeroId and keeps the current costs.
		/// </summary>
		public WorkCenter WorkCenter {
			get => _workCenter
				?? ( _workCenter = DbObject<WorkCenter>.Get(WorkCenterId) );
			set {
				if (!Set(ref _workCenter, value, null)) {
					return;
				}
				WorkCenterId = _workCenter?.Id ?? ZeroId;
				OnPropertyChanged(nameof(WorkCenter));
				// Calendar falls back to the work center's calendar, so a new work center can
				// change its value.
				OnPropertyChanged(nameof(Calendar));
				if (_workCenter != null) {
					SetupCost = _workCenter.SetupCost;
					LaborCost = _workCenter.LaborCost;
					FixedCost = _workCenter.FixedCost;
					VariableCost = _workCenter.VariableCost;
					BusinessUnit = _workCenter.BusinessUnit;
				}
			}
		}
		[DbField(150)]
		public string InventoryNr { get; set; }
		[DbField(150)]
		public string FactoryNr { get; set; }
		[DbField]
		public int CapacityPlan { get; set; }
		[DbField]
		public int CapacityMax { get; set; }

		[DbField(20, 4)]
		public decimal SetupCost {
			get => _setupCost;
			set => Set(ref _setupCost, value);
		}
		[DbField(20, 4)]
		public decimal LaborCost {
			get => _laborCost;
			set => Set(ref _laborCost, value);
		}
		[DbField(20, 4)]
		public decimal FixedCost {
			get => _fixedCost;
			set => Set(ref _fixedCost, value);
		}
		[DbField(20, 4)]
		public decimal VariableCost {
			get => _variableCost;
			set => Set(ref _variableCost, value);
		}
		[DbField(FieldFlags.AllowDbNull)]
		public int? CalendarId { get; set; }
		/// <summary>
		/// A cleared object returns Calendar.Empty. An own CalendarId is loaded once and cached.
		/// Without one, the work center's calendar is returned on every call and is not cached, so
		/// it follows later work center changes.
		/// </summary>
		public Calendar Calendar {
			get {
				if (State == ObjectState.Clear)
					return Calendar.Empty;
				if (_calendar == null) {
					if (CalendarId != null) {
						_calendar = DbObject<Calendar>.Get(CalendarId);
					} else {
						return WorkCenter?.Calendar;
					}
				}
				return _calendar;
			}
			set {
				if (!Set(ref _calendar, value, null)) {
					return;
				}
				CalendarId = _calendar?.Id;
				OnPropertyChanged(nameof(Calendar));
			}
		}

		public DbSet<Norm> ProcessNorms => _processNorms
			?? ( _processNorms = Norm.Load(this, NormType.ProcessNorm) );
		public DbSet<Norm> RoutingProcessNorms => _routingProcessNorms
			?? ( _routingProcessNorms = Norm.Load(this, NormType.RoutingProcessNorm) );

		public DbSet<WorkOrderLabor> Labors => _labors
			?? ( _labors = LoadOrEmptyIfNew(WorkOrderLabor.Select(this)) );

		public DbSet<EmployeeLabor> EmployeeLabors => _employeeLabors
			?? ( _employeeLabors = LoadOrEmptyIfNew(LaborBase<EmployeeLabor>.Select(this)) );

		public DbSet<Schedule> Schedules => _schedules
			?? ( _schedules = Schedule.Load(this) );

		/// <summary>
		/// A schedule counts as unfinished while its planned quantity exceeds the labor quantity
		/// recorded for this machine on its routing line. For example, PlanQty 10 with labors 4 and
		/// 3 (sum 7) is included, while labors totalling 10 exclude it. The set is cached, so
		/// labors added later are not seen until Clear.
		/// </summary>
		public DbSet<Schedule> UnfinishedSchedules => _unfinishedSchedules
			?? ( _unfinishedSchedules = new DbSet<Schedule>(this.Schedules.Where(s => s.PlanQty > s.RoutingLine.Labors.Where(l => l.MachineId == Id).Sum(l => l.LaborQty)) ) );

		/// <summary>
		/// Norms are saved only after the base save succeeds, so Id is valid when it is stamped on
		/// them. Reading ProcessNorms here loads them if they are not yet cached. Routing process
		/// norms are not saved here.
		/// </summary>
		public override Result Save() {
			Result result = base.Save();
			if (result.Succeed && ProcessNorms != null) {
				foreach (var norm in ProcessNorms) {
					norm.MachineId = Id;
					norm.Type = NormType.ProcessNorm;
					result.Append(norm.Save());
				}
			}
			return result;
		}
		protected override void OnBeforeDelete(Result result) {
			if (ProcessNorms.Any()) {
				result.AddError("Maszyna posiada zdefiniowane Normy Produkcyjne dla Procesów!");
			}
			if (RoutingProcessNorms.Any()) {
				result.AddError("Maszyna posiada zdefiniowane Normy Produkcyjne dla Procesów Marszrut!");
			}
			if (Labors.Any()) {
				result.AddError("Maszyna posiada zarejestrowane Realizacje Zleceń Produkcyjnych!");
			}
		}
		protected override void OnBeforeSave(Result result) {
			// Temporary objects skip all validation.
			if (IsTemp) {
				return;
			}
			if (String.IsNullOrEmpty(Shortcut)) {
				result.AddError("Brak kodu Maszyny!");
			} else if (ExistsMachine(this)) {
				result.AddError("Maszyna o kodzie " + Shortcut + " już istnieje!");
			}
			if (String.IsNullOrEmpty(Name)) {
				result.AddError("Brak nazwy Maszyny!");
			}
			if (WorkCenterId == ZeroId) {
				result.AddError("Nie wybrano Stanowiska Roboczego dla Maszyny!");
			}
		}
		public static bool ExistsMachine(Machine machine) {
			return DbObject<Machine>.Where(m => m.Shortcut == machine.Shortcut && m.Id != machine.Id).Any();
		}
		public static bool ExistsMachine(string shortcut) {
			return DbObject<Machine>.Where(b => b.Shortcut == shortcut).Any();
		}

		public Result CreateMachineCopy() {
			var result = CopyMachine(Id);
			var machine = result.Data as Machine;
			if (machine != null && result.Succeed) {
				result.AddInfo("Skopiowano maszynę do nowej maszyny " + machine.Shortcut);
			}
			return result;
		}

		public static Result CopyMachine(int sourceMachineId) {
			var sourceMachine = GetOrCreate(sourceMachineId);

			var newMachine = sourceMachine.CloneAsNew();
			int i = 1;
			string sourceShortcut = newMachine.Shortcut;
			// Each try queries the database. If "M1" is taken, the loop tries "Kopia 1: M1", then
			// "Kopia 2: M1", and so on until a free shortcut is found.
			while (ExistsMachine(newMachine.Shortcut)) {
				newMachine.Shortcut = "Kopia " + i + ": " + sourceShortcut;
				i++;
			}

			CopyFeatures(sourceMachine, newMachine, false);

			var result = newMachine.Save();

			if (result.Succeed) {
				result.Data = newMachine;
				// Data is set to the new machine before it is reloaded from the database.
				newMachine.Reload(true);
			}

			return result;
		}

		/// <summary>
		/// Resetting every cache forces all related sets and references to reload on next access.
		/// </summary>
		public override void Clear() {
			base.Clear();
			_workCenter = null;
			_calendar = null;
			_processNorms = null;
			_routingProcessNorms = null;
			_labors = null;
			_employeeLabors = null;
			_schedules = null;
			_unfinishedSchedules = null;
		}

		public static DbSet<Machine> Load(WorkCenter workCenter) {
			// OnLoad pre-fills each machine's cached work center with the given instance, so
			// reading WorkCenter does not query it again per machine.
			return Where(m => m.WorkCenterId == workCenter.Id).OnLoad(m => m._workCenter = workCenter).Load();
		}
	}
}
