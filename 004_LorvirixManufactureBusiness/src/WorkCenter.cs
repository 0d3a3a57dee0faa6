/*
 * Persists a work center: its cost rates, times, subcontract flag and optional calendar, plus
 * lazily loaded sets of machines, processes, process norms, order labors, employee labors and
 * schedules, which Clear drops so they reload. Before a save, the code and name are validated and
 * the code is checked for uniqueness. The center is then written, and only afterwards is its Id
 * stamped onto the machines before they are saved. Deleting is refused while processes use the
 * center, and machines are deleted after it. CopyWorkCenter clones a center under a free shortcut
 * and saves the copy.
 */
using System;
using System.Linq;
using Lorvirix.Manufacture.Business.Schedules;
using Worm;
using Worm.Authentication;

namespace Lorvirix.Manufacture.Business
{
	[DbTable("WorkCenter")]
	[Permission(Permission.WorkCenters)]
	public class WorkCenter : MRPUnitObject<WorkCenter>
	{
        private Calendar _calendar;
		[DbField]
		public bool Subcontract { get; set; }

		[DbField(20, 4)]
		public decimal LaborCost { get; set; }

		[DbField(20, 4)]
		public decimal SetupCost { get; set; }

		[DbField(20, 4)]
		public decimal FixedCost { get; set; }

		[DbField(20, 4)]
		public decimal VariableCost { get; set; }

		[DbField]
		public TimeSpan TotalTime { get; set; }

		[DbField]
		public TimeSpan LaborTime { get; set; }

        [DbField(FieldFlags.ReadOnly)]
        public int? CalendarId
        {
            get; set;
        }
        /// <summary>
        /// Loaded from CalendarId on first read and cached; the setter stops when Set returns
        /// false, otherwise it copies the calendar's Id (null for no calendar) into CalendarId.
        /// </summary>
        public Calendar Calendar
        {
            get 
            {
                return _calendar ??
                    (_calendar = DbObject<Calendar>.Get( CalendarId ));
            }
            set {
                if(!Set( ref _calendar, value ))
                    return;
                CalendarId = _calendar?.Id;
                OnPropertyChanged( "Calendar" );
            }
        }

		private DbSet<Machine> _machines;
		public DbSet<Machine> Machines
		{
			get { return _machines ?? (_machines = Machine.Load(this)); }
		}

		private DbSet<Process> _processes;
		public DbSet<Process> Processes
		{
			get { return _processes ?? (_processes = ProcessWorkCenter.Load( this )); }
		}

		private DbSet<Norm> _processNorms;
		public DbSet<Norm> ProcessNorms
		{
			get { return _processNorms ?? (_processNorms = Norm.Load( this, NormType.ProcessNorm )); }
		}

		private DbSet<WorkOrderLabor> _labors;
		public DbSet<WorkOrderLabor> Labors
		{
			get { return _labors ?? (_labors = WorkOrderLabor.Load(this)); }
		}

        private DbSet<EmployeeLabor> _employeeLabors;
        public DbSet<EmployeeLabor> EmployeeLabors
        {
			get { return _employeeLabors ?? (_employeeLabors = EmployeeLabor.Load(this)); }
        }

        private DbSet<Schedule> _schedules;
        public DbSet<Schedule> Schedules
        {
            get { return _schedules ?? (_schedules = Schedule.Load(this)); }
        }

		public static Result CopyWorkCenter( int sourceWorkCenterId )
		{
			WorkCenter source = GetOrCreate(sourceWorkCenterId);
			WorkCenter copy = source.CloneAsNew();
			int count = 1;
			string shortcut = copy.Shortcut;
			// Renames until no stored center has the code: for a clone coded A1 that already
			// exists, it tries "Kopia 1: A1", then "Kopia 2: A1", each time prefixing the first
			// code, not the previous try.
			while(ExistsWorkCenter(copy.Shortcut))
				copy.Shortcut = "Kopia " + count++ + ": " + shortcut;
			CopyFeatures(source, copy, false);
			Result result = copy.Save();
			if(result.Succeed)
			{
				// The saved copy travels back in result.Data, which CreateWorkCenterCopy reads to
				// build its message.
				result.Data = copy;
				copy.Reload(true);
			}
			return result;
		}

		public Result CreateWorkCenterCopy()
		{
			Result result = CopyWorkCenter(Id);
			WorkCenter copy = result.Data as WorkCenter;
			if(copy != null && result.Succeed)
				result.AddInfo( "Skopiowano Stanowisko Robocze do nowego " + copy.Shortcut );
			return result;
		}

		protected override void OnBeforeSave(Result result)
		{
            if(IsTemp)
                return;
			if(string.IsNullOrEmpty(Shortcut))
				result.AddError("Brak kodu Stanowiska Roboczego!");
			else if(ExistsWorkCenter(this))
				result.AddError("Stanowisko Robocze o kodzie " + Shortcut + " już istnieje!");
			if (string.IsNullOrEmpty(Name))
				result.AddError("Brak nazwy Stanowiska Roboczego!");
		}

        protected override void OnBeforeDelete(Result result)
        {
            if(Processes.Any())
                result.AddError("Nie można usunąć stawowiska, zostało użyte w procesach technologicznych: "
                    + string.Join(",", Processes.Select(pr=>pr.Shortcut)));
        }

		protected override void OnAfterDelete(Result result)
		{
			// Machines are removed after the center row, and their deletion result is merged into
			// the same Result.
			if(Machines.Any())
				result.Append(Machines.Delete());
			base.OnAfterDelete(result);
		}

		public override Result Save()
		{
			var result = base.Save();
			if(result.Succeed && Machines != null && Machines.Any())
			{
				// Machines are stamped after base.Save so that a new center already has its Id.
				Machines.ForEach(machine => machine.WorkCenterId = Id);
				result.Append(Machines.Save());
			}
			return result;
		}

        public override void Clear()
        {
            base.Clear();
            _calendar = null;
            _machines = null;
            _processes = null;
            _processNorms = null;
            _labors = null;
            _employeeLabors = null;
            _schedules = null;
        }

		public static bool ExistsWorkCenter(string shortcut)
		{
			return DbObject<WorkCenter>.Where(b => b.Shortcut == shortcut).Any();
		}

		public static bool ExistsWorkCenter(WorkCenter workCenter)
		{
			return DbObject<WorkCenter>.Where(wc => wc.Shortcut == workCenter.Shortcut && wc.Id != workCenter.Id).Any();
		}
	}
}
