/*
 * Defines a manufacturing process: time-logging and quantity-limit settings, linked work centers,
 * per-machine norms, operations and feature definitions. Related sets load lazily on first access
 * and are cached until Clear. After the process row is saved, OnAfterSave saves the work center
 * links and, for each child collection that was actually loaded, stamps the process Id and type on
 * it and saves it. UpdateNorm pushes this process's norms into the norms of the routing lines that
 * use it, matching by machine. Deletion is refused while routing lines use the process, and after
 * a delete its norms and work center links are removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvirix.Manufacture.Business.Schedules;
using Worm;
using Worm.Authentication;
using Worm.Features;
using Worm.Ui.Core;

namespace Lorvirix.Manufacture.Business {

	[DbTable("Process")]
	[Permission(Permission.Processes)]
	[SubjectSubtypeOrder(1)]
	public class Process : MRPObject<Process>, IBomLineSubject {

		private DbSet<WorkCenter> _workCenters;
		private DbSet<Norm> _norms;
		private DbSet<Operation> _operations;
		private DbSet<ProcessFeatureDef> _processFeatureDefs;
		private DbSet<Machine> _machines;

		/// <summary>
		/// New processes allow exceeding both the work order quantity and the previous quantity by
		/// default.
		/// </summary>
		public Process() {
			WoQtyExceed = ChoiceOption.Allow;
			PrevRpQtyExceed = ChoiceOption.Allow;
		}

		[DbField]
		public TimeRegistrationMethod TimeLogging { get; set; }
		[DbField]
		public ChoiceOption WoQtyExceed { get; set; }
		[DbField]
		public ChoiceOption PrevRpQtyExceed { get; set; }
		[DbField]
		public QuanityMethodType QuanityMethod { get; set; }
		[DbField]
		public bool AutomaticallyIssueRw { get; set; }
		[DbField]
		public int LaborPrecision { get; set; }
		public DbSet<WorkCenter> WorkCenters => _workCenters
			?? ( _workCenters = ProcessWorkCenter.Load(this) );
		/// <summary>
		/// Ids are joined with "','" but not wrapped in quotes. For example, ids 3 and 7 give
		/// 3','7.
		/// </summary>
		public string WorkCentersIds => string.Join("','", WorkCenters.Select(wc => wc.Id));

		/// <summary>
		/// Single-value view of WorkCenters: the getter returns the first entry, and the setter
		/// replaces the whole list with the one value, or with nothing for null.
		/// </summary>
		public WorkCenter WorkCenter {
			get => WorkCenters.FirstOrDefault();
			set {
				WorkCenters.Clear();
				if (value != null) {
					WorkCenters.Add(value);
				}
			}
		}

		public DbSet<Norm> Norms => _norms
			?? ( _norms = Norm.Load(this) );

		public DbSet<Operation> Operations => _operations
			?? ( _operations = Operation.Load(this, ProcessType.ProcessOperation) );

		/// <summary>
		/// Type is a bit mask. Each of these filters keeps a definition only when every bit of the
		/// tested flag is set.
		/// </summary>
		public IEnumerable<FeatureDef> VisibleLineFeatures => ProcessFeatureDefs.Where(pfd => ( pfd.Type & FeatureBehaviore.Routing ) == FeatureBehaviore.Routing).Select(pfd => pfd.FeatureDef);
		public IEnumerable<FeatureDef> RequiredLineFeatures => ProcessFeatureDefs.Where(pfd => ( pfd.Type & FeatureBehaviore.RoutingRequired ) == FeatureBehaviore.RoutingRequired).Select(pfd => pfd.FeatureDef);
		public IEnumerable<FeatureDef> WarnIfEmptyLineFeatures => ProcessFeatureDefs.Where(pfd => ( pfd.Type & FeatureBehaviore.WarnIfEmpty ) == FeatureBehaviore.WarnIfEmpty).Select(pfd => pfd.FeatureDef);
		public IEnumerable<FeatureDef> VisibleLaborFeatures => ProcessFeatureDefs.Where(pfd => ( pfd.Type & FeatureBehaviore.Labor ) == FeatureBehaviore.Labor).Select(pfd => pfd.FeatureDef);
		public IEnumerable<FeatureDef> VisibleProcessFeatures => ProcessFeatureDefs.Where(pfd => ( pfd.Type & FeatureBehaviore.Process ) == FeatureBehaviore.Process).Select(pfd => pfd.FeatureDef);
		public DbSet<ProcessFeatureDef> ProcessFeatureDefs => _processFeatureDefs
			?? ( _processFeatureDefs = DbObject<ProcessFeatureDef>.Where(prd => prd.ProcessId == Id).Load() );
		/// <summary>
		/// Machine ids are taken from this process's norms, so machines without a norm for the
		/// process are not listed.
		/// </summary>
		public DbSet<Machine> Machines => _machines
			?? ( _machines = DbObject<Machine>.WhereIn(m => m.Id, DbObject<Norm>.Where(n => n.ProcessId == Id).GetVector<int>("MachineId")).Load() );

		/// <summary>
		/// Goes through every routing line that uses this process and copies five values from the
		/// process norm with the same MachineId onto each routing-line norm. Norms with no matching
		/// machine are left as they are. Every save result is appended, and successful ones get an
		/// info message.
		/// </summary>
		public Result UpdateNorm() {
			var result = new Result();
			foreach (var rl in RoutingLine.Load(this)) {
				foreach (var norm in rl.Norms) {
					var pn = Norms.Find(n => n.MachineId == norm.MachineId);
					if (pn != null) {
						norm.SetupTime = pn.SetupTime;
						norm.ItemsPerCycle = pn.ItemsPerCycle;
						norm.Priority = pn.Priority;
						norm.Capacity = pn.Capacity;
						norm.CycleTime = pn.CycleTime;
						var r = norm.Save();
						if (r.Succeed) {
							r.AddInfo("Zaktualizowano normę w procesie " + rl.Shortcut + " Struktury " + rl.BaseBom.Shortcut);
						}
						result.Append(r);
					}
				}
			}
			return result;
		}
		public static bool ExistsProcess(Process process) {
			return DbObject<Process>.Where(m => m.Shortcut == process.Shortcut && m.Id != process.Id).Any();
		}
		public static bool ExistsProcess(string shortcut) {
			return DbObject<Process>.Where(b => b.Shortcut == shortcut).Any();
		}

		public Result CreateProcessCopy() {
			var result = CopyProcess(Id);
			var process = result.Data as Process;
			if (process != null && result.Succeed) {
				result.AddInfo("Skopiowano Proces do nowego Procesu " + process.Shortcut);
			}
			return result;
		}

		public static Result CopyProcess(int sourceProcessId) {
			var sourceProcess = GetOrCreate(sourceProcessId);

			var newProcess = sourceProcess.CloneAsNew();
			int i = 1;
			string sourceShortcut = newProcess.Shortcut;
			while (ExistsProcess(newProcess.Shortcut)) {
				newProcess.Shortcut = "Kopia " + i + ": " + sourceShortcut;
				i++;
			}

			CopyFeatures(sourceProcess, newProcess, false);
			// The work center objects are shared, not cloned. Their links and the cloned norms get
			// the new process Id in OnAfterSave.
			newProcess.WorkCenters.AddRange(sourceProcess.WorkCenters);
			foreach (var sourceNorm in sourceProcess.Norms) {
				var destNorm = sourceNorm.CloneAsNew();
				CopyFeatures(sourceNorm, destNorm, false);
				newProcess.Norms.Add(destNorm);
			}

			var result = newProcess.Save();

			if (result.Succeed) {
				result.Data = newProcess;
				newProcess.Reload(true);
			}

			return result;
		}

		protected override void OnBeforeSave(Result result) {
			if (IsTemp) {
				return;
			}
			if (String.IsNullOrEmpty(Shortcut)) {
				result.AddError("Brak kodu Procesu!");
			} else if (ExistsProcess(this)) {
				result.AddError("Proces o kodzie " + Shortcut + " już istnieje!");
			}
			if (String.IsNullOrEmpty(Name)) {
				result.AddError("Brak nazwy Procesu!");
			}
			if (!WorkCenters.Any()) {
				result.AddError("Nie wybrano Stanowiska Roboczego dla Procesu!");
			}
			// A process with a code but no norms gets only a warning, not an error.
			if (!String.IsNullOrEmpty(Shortcut) && !Norms.Any()) {
				result.AddWarning("Nie zdefiniowano Norm Produkcyjnych dla Procesu " + Shortcut);
			}
		}

		/// <summary>
		/// The private fields are checked instead of the properties, so collections that were never
		/// loaded are neither loaded nor rewritten here.
		/// </summary>
		protected override void OnAfterSave(Result result) {
			result += ProcessWorkCenter.Save(this);
			if (_norms != null) {
				foreach (var norm in _norms) {
					norm.ProcessId = Id;
					norm.Type = NormType.ProcessNorm;
				}
				result.Append(_norms.Save());
			}
			if (_operations != null) {
				foreach (var op in _operations) {
					op.ProcessId = Id;
					op.Type = ProcessType.ProcessOperation;
				}
				result.Append(_operations.Save());
			}
			if (_processFeatureDefs != null) {
				_processFeatureDefs.ForEach(pfd => pfd.Process = this);
				result.Append(_processFeatureDefs.Save());
			}
			base.OnAfterSave(result);
		}

		protected override void OnBeforeDelete(Result result) {
			base.OnBeforeDelete(result);
			if (DbObject<RoutingLine>.Where(rl => rl.ProcessId == Id).Any()) {
				result.AddError("Proces " + Shortcut + " jest użyty w strukturach.");
			}
		}

		protected override void OnAfterDelete(Result result) {
			base.OnAfterDelete(result);
			// Norms loads by Id here if it is not already cached.
			result.Append(Norms.Delete());
			result.Append(ProcessWorkCenter.Clear(this));
		}

		public override void Clear() {
			base.Clear();
			_workCenters = null;
			_norms = null;
			_operations = null;
			_processFeatureDefs = null;
			_machines = null;
		}
	}
}
