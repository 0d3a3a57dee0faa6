/*
 * Defines the persisted time-and-quantity norm that ties a machine and its work center to either a
 * process or a routing line, keeping the related objects in lazily loaded caches. Setters that
 * change an id also drop or refresh the matching cache, and Clear resets every cache. The norm's
 * setup and cycle times feed labor-time calculations and can be read or written in minutes. Static
 * helpers copy norms from a process or another routing line, find norms through the cache and then
 * the database, and load sets that prefill the caches. OnBeforeSave checks which references the
 * norm type requires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Worm.Authentication;
using Worm.Features;
using Worm.Revisions;
using Worm.Attachments;
using Worm;

namespace Lorvirix.Manufacture.Business
{
	/// <summary>
	/// Biznesowy obiekt normy czasowo-ilościowej
	/// </summary>
	[DbTable("Norm")]
	[Permission(1021)]
	public class Norm : MRPBase<Norm>, IAttachable
	{
		RoutingLine _routingLine;
		int? _processId;
		Process _process;
		Machine _machine;
		int _workCenterId;
		WorkCenter _workCenter;
		int _capacity;
		TimeSpan _setupTime;
		TimeSpan _cycleTime;
		DbSet<Attachment> _attachments;
		bool? _hasAttachments;

		public Norm()
		{
			// New norms default to the process kind, which OnBeforeSave then requires to have a
			// ProcessId.
			Type = NormType.ProcessNorm;
			ItemsPerCycle = 1;
		}

		#region UIProperties

		/// <summary>
		/// Zwraca/ustawia id operacji marszruty.
		/// </summary>
		[DbField("RoutingProcessId", FieldFlags.AllowNull | FieldFlags.Private)]
		public int? RoutingLineId { get; set; }

		/// <summary>
		/// Zwraca/ustawia operacje marszruty.
		/// </summary>
		public RoutingLine RoutingLine
		{
			// The first read loads the routing line by id and caches it; assigning RoutingLineId
			// directly leaves this cache in place.
			get { return _routingLine ?? (_routingLine = DbObject<RoutingLine>.Get(RoutingLineId)); }
			set
			{
				_routingLine = value;
				RoutingLineId = _routingLine?.Id;
			}
		}

		/// <summary>
		/// Zwraca/ustawia id procesu.
		/// </summary>
		[DbField(FieldFlags.AllowNull | FieldFlags.Private)]
		public int? ProcessId
		{
			get { return _processId; }
			set
			{
				_processId = value;
				// Dropping the cached process makes the Process getter reload it for the new id.
				_process = null;
			}
		}

		/// <summary>
		/// Zwraca/ustawia proces dla normy.
		/// </summary>
		public Process Process
		{
			get { return _process ?? (_process = DbObject<Process>.Get(ProcessId)); }
			set
			{
				_process = value;
				ProcessId = _process?.Id;
			}
		}

		/// <summary>
		/// Zwraca/ustawia id maszyny.
		/// </summary>
		[DbField(FieldFlags.Private)]
		public int MachineId { get; set; }

		/// <summary>
		/// Zwraca/ustawia maszynę.
		/// </summary>
		public Machine Machine
		{
			get { return _machine ?? (_machine = DbObject<Machine>.GetOrCreate(MachineId)); }
			set
			{
				_machine = value;
				// Capacity is taken from the machine's CapacityPlan only when a machine is
				// assigned; clearing the machine keeps the previous capacity.
				if(_machine != null)
				{
					MachineId = _machine.Id;
					Capacity = _machine.CapacityPlan;
				}
				else
					MachineId = ZeroId;
				// The cached work center is dropped before the id changes so that WorkCenter
				// reloads it from the machine's work center id.
				_workCenter = null;
				WorkCenterId = _machine?.WorkCenterId ?? ZeroId;
			}
		}

		/// <summary>
		/// Zwraca/ustawia id stanowiska roboczego.
		/// </summary>
		[DbField(FieldFlags.Private)]
		public int WorkCenterId
		{
			get { return _workCenterId; }
			set
			{
				_workCenterId = value;
				// Raises a change for the WorkCenter property, not for WorkCenterId, so bindings
				// to the object refresh.
				OnPropertyChanged("WorkCenter");
			}
		}

		/// <summary>
		/// Zwraca/ustawia stanowisko robocze.
		/// </summary>
		public WorkCenter WorkCenter
		{
			get { return _workCenter ?? (_workCenter = DbObject<WorkCenter>.GetOrCreate(WorkCenterId)); }
			set
			{
				_workCenter = value;
				WorkCenterId = _workCenter?.Id ?? ZeroId;
			}
		}

		/// <summary>
		/// Zwraca/ustawia pojemność maszyny w szt/h.
		/// </summary>
		[DbField]
		public int Capacity
		{
			get { return _capacity; }
			set
			{
				_capacity = value;
				OnPropertyChanged("Capacity");
			}
		}

		/// <summary>
		/// Zwraca/ustawia priorytet.
		/// </summary>
		[DbField]
		public int Priority { get; set; }

		/// <summary>
		/// Zwraca/ustawia czas przezbrojenia [hh:mm:ss:fff].
		/// </summary>
		[DbField]
		public TimeSpan SetupTime
		{
			get { return _setupTime; }
			set
			{
				_setupTime = value;
				OnPropertyChanged("SetupTime");
			}
		}

		/// <summary>
		/// Zwraca/ustawia czas cyklu (dla cyklu) [hh:mm:ss:fff].
		/// </summary>
		[DbField]
		public TimeSpan CycleTime
		{
			get { return _cycleTime; }
			set
			{
				_cycleTime = value;
				OnPropertyChanged("CycleTime");
			}
		}

		/// <summary>
		/// Zwraca/ustawia czas umożliwiający przejście do następnej operacji procesu [hh:mm:ss:fff].
		/// </summary>
		[DbField(FieldFlags.AllowNull)]
		public TimeSpan? TransitTime { get; set; }

		/// <summary>
		/// Zwraca/ustawia ilość produktów wytwarzanych podczas jednego cyklu.
		/// </summary>
		[DbField]
		public int ItemsPerCycle { get; set; }

		/// <summary>
		/// Zwraca lub ustawia typ normy.
		/// </summary>
		[DbField(FieldFlags.Private)]
		public NormType Type { get; set; }

		/// <summary>
		/// Zwraca lub ustawia czas przezbrojenia wyrażony w refach.
		/// </summary>
		public decimal SetupTimeRefa
		{
			// Returns total minutes: a setup time of 1 h 30 min is 5,400,000 ms / 60000 = 90.
			get { return Convert.ToDecimal(SetupTime.TotalMilliseconds)/60000; }
			set { SetupTime = Utils.TimeSpanFromRefa(value); }
		}

		/// <summary>
		/// Zwraca lub ustawia czas cyklu wyrażony w refach.
		/// </summary>
		public decimal CycleTimeRefa
		{
			// Uses the same conversion as SetupTimeRefa, for example a 45 s cycle gives 0.75.
			get { return Convert.ToDecimal(CycleTime.TotalMilliseconds)/60000; }
			set { CycleTime = Utils.TimeSpanFromRefa(value); }
		}
		#endregion

		#region IAttachable
		public DbSet<Attachment> Attachments => _attachments ?? (_attachments = Attachment.Load(this));

		public bool HasAttachments
		{
			// Queries attachments once and caches the answer; Clear resets it so the next read
			// queries again.
			get { return _hasAttachments ?? (_hasAttachments = Attachment.Select(this).Any()).GetValueOrDefault(); }
		}
		#endregion

		#region Methods

		public TimeSpan GetLaborTime(decimal qty, bool includeSetup)
		{
			// Counts whole cycles, rounding up: qty 10 with 4 items per cycle and a 2 min cycle
			// gives ceiling(2.5) = 3 cycles, so 6 min. When ItemsPerCycle is zero or less, a
			// single cycle time is returned for any qty.
			TimeSpan laborTime = (ItemsPerCycle > 0)
				? TimeSpan.FromTicks((long) Math.Ceiling(qty/ItemsPerCycle)*CycleTime.Ticks)
				: CycleTime;

			if(includeSetup) laborTime += SetupTime;

			return laborTime;
		}

		/// <summary>
		/// Clones each norm of the process, points the clone at the destination routing line as a
		/// routing-process norm and saves it at once, adding each save result to the returned
		/// result.
		/// </summary>
		public static Result CopyNorms(Process sourceProcess, RoutingLine destRoutingLine)
		{
			var result = new Result();
			foreach(var destNorm in sourceProcess.Norms.Select(sourceNorm => sourceNorm.CloneAsNew()))
			{
				destNorm.RoutingLineId = destRoutingLine.Id;
				destNorm.Type = NormType.RoutingProcessNorm;
				result += destNorm.Save();
			}
			return result;
		}

		/// <summary>
		/// Unlike the process overload, this one saves nothing. Each clone also gets the source
		/// norm's features and is added to the destination's Norms collection.
		/// </summary>
		public static void CopyNorms(RoutingLine sourceRoutingLine, RoutingLine destRoutingLine)
		{
			foreach(var sourceNorm in sourceRoutingLine.Norms)
			{
				var destNorm = sourceNorm.CloneAsNew();
				destNorm.Type = NormType.RoutingProcessNorm;
				CopyFeatures(sourceNorm, destNorm);
				destRoutingLine.Norms.Add(destNorm);
			}
		}

		public static Norm Get(int routingLineId, int machineId)
		{
			// The cache is checked first, and the database is queried with the same predicate only
			// on a miss.
			return GetCached(n => n.RoutingLineId == routingLineId && n.MachineId == machineId)
				?? Get(n => n.RoutingLineId == routingLineId && n.MachineId == machineId);
		}

		public static Norm Get(RoutingLine routingLine)
		{
			return GetCached(n => n.RoutingLineId == routingLine.Id)
				?? Get(n => n.RoutingLineId == routingLine.Id);
		}

		/// <summary>
		/// Wyczyszczenie obiektu Clearowanie dopisanych propertisów
		/// </summary>
		public override void Clear()
		{
			// Clears the base state first, then every lazily loaded reference, so each getter
			// reloads on its next read.
			base.Clear();
			_attachments = null;
			_hasAttachments = null;
			_workCenter = null;
			_machine = null;
			_routingLine = null;
			_process = null;
		}

		protected override void OnBeforeSave(Result result)
		{
			// Temporary norms skip all checks.
			if(IsTemp) return;

			// A routing-process norm needs a routing line. A missing id and a zero id are both
			// rejected.
			if(Type == NormType.RoutingProcessNorm && (!RoutingLineId.HasValue || RoutingLineId == ZeroId))
				result.AddError("Nieokreślony Proces Marszruty dla Normy!");

			bool needsProcess = Type == NormType.ProcessNorm;
			if(needsProcess && (!ProcessId.HasValue || ProcessId == ZeroId))
				result.AddError("Nieokreślony Proces dla Normy!");

			if(MachineId == ZeroId)
				result.AddError("Brak określonej Maszyny dla Normy!");

			// The early return keeps the work-center membership check below from running against a
			// zero id.
			if(WorkCenterId == ZeroId)
			{
				result.AddError("Brak określonego Stanowiska Roboczego dla Normy!");
				return;
			}

			// This runs only for process norms whose process is already stored. The work center
			// must be one of that process's work centers.
			if(needsProcess && Process != null && !Process.IsNew
				&& Process.WorkCenters.All(wc => wc.Id != WorkCenterId))
				result.AddError("Norma może być określona dla maszyny ze stanowiska roboczego procesu.");
		}

		public override string ToString()
		{
			// Falls back to fixed text when no process is loaded.
			return Process?.ToString() ?? "Brak procesu";
		}

		#endregion

		#region DbSelects

		/// <summary>
		/// Metoda ładuje wszystkie obiekty zawarte w procesie
		/// </summary>
		public static DbSet<Norm> Load(Process process)
		{
			// Filling the process cache on load keeps each norm from fetching the same process
			// again. Results are ordered by ascending Priority, like the other loaders.
			return Where(n => n.ProcessId == process.Id && n.Type == NormType.ProcessNorm)
				.OnLoad(n => n._process = process)
				.OrderBy(n => n.Priority)
				.Load();
		}

		/// <summary>
		/// Metoda ładuje wszystkie obiekty powiązane z daną maszyną i typem normy.
		/// </summary>
		public static DbSet<Norm> Load(Machine machine, NormType normType)
		{
			return Where(n => n.MachineId == machine.Id && n.Type == normType)
				.OnLoad(n =>
				{
					n._machine = machine;
					// The work center is taken from the machine, so it is not looked up by each
					// norm's WorkCenterId.
					n._workCenter = machine.WorkCenter;
				})
				.OrderBy(n => n.Priority)
				.Load();
		}

		/// <summary>
		/// Metoda ładuje wszystkie obiekty powiązane ze stanowiskiem i typem normy.
		/// </summary>
		public static DbSet<Norm> Load(WorkCenter workCenter, NormType normType)
		{
			return Where(n => n.WorkCenterId == workCenter.Id && n.Type == normType)
				.OnLoad(n =>
				{
					n._workCenter = workCenter;
				})
				.OrderBy(n => n.Priority)
				.Load();
		}

		// Normy dla Marszruty
		public static IDbObjectCommand<Norm> Select(RoutingLine routingLine)
		{
			// Returns an unexecuted command so callers can add conditions or choose how to load.
			// Each loaded norm gets the routing line and its process as caches.
			return Where(n => n.RoutingLineId == routingLine.Id && n.Type == NormType.RoutingProcessNorm)
				.OnLoad(n =>
				{
					n._routingLine = routingLine;
					n._process = routingLine.Process;
				})
				.OrderBy(n => n.Priority);
		}

		#endregion
	}
}
