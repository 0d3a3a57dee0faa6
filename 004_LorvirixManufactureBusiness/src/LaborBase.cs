/*
 * Serves as a base for an employee's labor records: who worked, where (work center, machine), on
 * which process or routing line, when, for how long, on which shift and at what cost. Setting
 * StartDate or FinishDate calls LaborHelper.UpdateLaborTime with the record. Navigation properties
 * load lazily from their Ids and cache the result. Their setters cascade, so assigning a Process
 * or a Machine also replaces the WorkCenter. OnBeforeSave checks non-temporary records before they
 * are saved. The static loaders prefill the caches with the object they filter by.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    public abstract class LaborBase<T> : MRPUnitBase<T>, ILaborTime
        where T : LaborBase<T>, new()
    {
        #region fields

        private decimal cost;
        private int? processId;
        private int? _routingLineId;
        private DateTime _startDate;
        private DateTime? _finishDate;
        private TimeSpan _laborTime;
        private string _shift;

        private EmployeeShift _employeeShift;
        private Employee _employee;
        private Process _process;
        private WorkCenter _workCenter;
        private Machine _machine;
        #endregion

        #region ctro

        protected LaborBase()
        {

        }

        #endregion

        #region properties

        [DbField(FieldFlags.NotNull | FieldFlags.Indexed)]
        public int EmployeeId { get; set; }

        [DbField(FieldFlags.Optional | FieldFlags.Indexed)]
        public int? WorkCenterId { get; set; }

        [DbField(FieldFlags.Optional | FieldFlags.Indexed)]
        public int? MachineId { get; set; }

        [DbField(int.MaxValue, FieldFlags.Optional)]
        public string Description { get; set; }

        [DbField(20, 4)]
        public decimal SetupCost { get; set; }

        [DbField(20, 4)]
        public decimal Cost
        {
            get => cost;
            set => Set(ref cost, value);
        }

        [DbField(22, 6)]
        public decimal Quantity { get; set; }

        [DbField(22, 6)]
        public decimal ScrapQty { get; set; }

        [DbField(FieldFlags.Optional | FieldFlags.Indexed)]
        public int? ProcessId
        {
            get => processId;
            // The third argument names the navigation property tied to this Id.
            set => Set(ref processId, value, "Process");
        }

        [DbField("RoutingProcessId", FieldFlags.Optional | FieldFlags.Indexed)]
        public int? RoutingLineId
        {
            get => _routingLineId;
            set => Set(ref _routingLineId, value, "RoutingLine");
        }

        [DbField(FieldFlags.Optional | FieldFlags.Indexed)]
        public int WorkOrderLaborId { get; set; }

        [DbField]
        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                Set(ref _startDate, value);
                // Called after every assignment, so any change of start or finish passes through
                // LaborHelper.
                LaborHelper.UpdateLaborTime(this);
            }
        }

        [DbField(FieldFlags.Optional | FieldFlags.Indexed)]
        public DateTime? FinishDate
        {
            get => _finishDate;
            set
            {
                Set(ref _finishDate, value);
                // Also runs when FinishDate is set to null.
                LaborHelper.UpdateLaborTime(this);
            }
        }

        [DbField]
        public TimeSpan LaborTime
        {
            get => _laborTime;
            set => Set(ref _laborTime, value);
        }

        [DbField(60)]
        public string Shift
        {
            get => _shift;
            set => Set(ref _shift, value);
        }

        [DbField(FieldFlags.Optional | FieldFlags.Indexed)]
        public DateTime? ShiftDate { get; set; }

        [DbField(150, FieldFlags.Optional)]
        public string AbsenceName { get; set; }

        [DbField]
        public int EmployeeRate { get; set; }

        [DbField(FieldFlags.Optional | FieldFlags.Indexed)]
        public int? TimeSheetId { get; set; }

        [DbField(FieldFlags.NotNull | FieldFlags.Indexed)]
        public int Type { get; set; }

        public EmployeeShift EmployeeShift
        {
            // Looked up by shortcut, so it follows the Shift text rather than a stored Id.
            get => _employeeShift ?? (_employeeShift = DbObject<EmployeeShift>.Where(s => s.Shortcut == Shift).GetOrCreate());
            set
            {
                // Shift is rewritten only when Set returns true. Assigning null sets Shift to
                // null.
                if (Set(ref _employeeShift, value))
                {
                    Shift = _employeeShift?.Shortcut;
                }
            }
        }

        public Employee Employee
        {
            get => _employee ?? (_employee = DbObject<Employee>.GetOrCreate(EmployeeId));
            set
            {  
                _employee = value;
                if(_employee != null)
                {
                    EmployeeId = _employee.Id;
                    // Takes the employee's Cost as this record's hourly rate. Assigning null only
                    // clears the cache and leaves EmployeeId and Cost unchanged.
                    Cost = _employee.Cost;
                }
            }
        }
        /// <summary>
        /// Reading this loads the Employee if it is not cached yet, and gives the last name
        /// followed by the first name.
        /// </summary>
        public string EmployeeName => this.Employee.LastName + " " + this.Employee.FirstName;

        public Process Process
        {
            get => _process ?? (_process = DbObject<Process>.GetOrCreate(ProcessId));
            set
            {
                _process = value;

                if (_process != null)
                {
                    ProcessId = _process.Id;
                    // Goes through the WorkCenter setter, so WorkCenterId and its notification
                    // follow the process. Whichever of Process, Machine or WorkCenter is assigned
                    // last decides the work center.
                    WorkCenter = _process.WorkCenter;
                }
                else
                {
                    // Clearing the process leaves the current work center in place.
                    ProcessId = NullId;
                }
            }
        }

        public WorkCenter WorkCenter
        {
            get => _workCenter ?? (_workCenter = DbObject<WorkCenter>.GetOrCreate(WorkCenterId));
            set
            {
                _workCenter = value;
                // A null work center stores NullId rather than ZeroId.
                WorkCenterId = _workCenter?.Id ?? NullId;
                OnPropertyChanged("WorkCenter");
            }
        }

        public Machine Machine
        {
            get => _machine ?? (_machine = DbObject<Machine>.GetOrCreate(MachineId));
            set
            {
                _machine = value;

                if ( _machine != null )
                {
                    MachineId = _machine.Id;
                    // Replaces any work center set earlier with the machine's own.
                    WorkCenter = _machine.WorkCenter;
                }
                else
                {
                    MachineId = NullId;
                }
                OnPropertyChanged("Machine");
            }
        }

        /// <summary>
        /// Measured from the dates rather than read from LaborTime, and zero while the record has
        /// no finish.
        /// </summary>
        public TimeSpan LaborInterval
        {
            get
            {
                if (!FinishDate.HasValue)
                {
                    return TimeSpan.Zero;
                }

                return FinishDate.Value - StartDate;
            }

            set
            {
                LaborTime = value;
                // Setting 2h30 with StartDate 08:00 gives FinishDate 10:30, so reading
                // LaborInterval back returns 2h30.
                FinishDate = StartDate.Add(LaborTime);
            }
        }

        /// <summary>
        /// Hours times the hourly Cost, plus SetupCost. With SetupCost 10, an interval of 1.5 hours
        /// and Cost 40, the result is 10 + 60 = 70. Without a finish, only SetupCost remains.
        /// </summary>
        public decimal LaborCost => (SetupCost + Convert.ToDecimal(LaborInterval.TotalHours) * Cost);
        /// <summary>
        /// Uses the same formula with the work center's setup and labor cost, and loads the
        /// WorkCenter on first use.
        /// </summary>
        public decimal WorkCenterLaborCost =>
            (WorkCenter.SetupCost + Convert.ToDecimal(LaborInterval.TotalHours) * WorkCenter.LaborCost);
        #endregion

        #region methods

        public override void Clear()
        {
            base.Clear();
            _employeeShift = null;
            _process = null;
            _employee = null;
            _machine = null;
            _workCenter = null;
        }

        protected override void OnBeforeSave(Result result)
        {
            // Temporary records skip every check.
            if (IsTemp)
            {
                return;
            }

            // Type 4 records must point to a work-order labor settlement. This and a missing
            // employee are the only errors; the remaining checks only warn.
            if (Type == 4 && WorkOrderLaborId == ZeroId)
            {
                result.AddError("Brak przypisanego Rozliczenia Zlecenia Produkcyjnego");
            }

            if (EmployeeId == ZeroId)
            {
                result.AddError("Nie przypisano Pracownika!");
            }

            // A null Id counts as unassigned, the same as ZeroId.
            if ((WorkCenterId ?? ZeroId) == ZeroId)
            {
                result.AddWarning("Nie przypisano Stanowiska Roboczego!");
            }

            if ((MachineId ?? ZeroId) == ZeroId)
            {
                result.AddWarning("Nie przypisano Maszyny w realizacji Pracownika!");
            }

            if (Type == 4 && Quantity == 0m)
            {
                result.AddWarning("Nie podano ilości wykonanej przez danego Pracownika!");
            }
        }
        #endregion

        #region methods static

        /// <summary>
        /// Returns a query without running it. Each loaded record gets the machine and its work
        /// center cached, so neither is fetched again.
        /// </summary>
        public static IDbObjectCommand<T> Select(Machine machine)
        {
            return Where(wol => wol.MachineId == machine.Id).OnLoad(
                wol =>
                {
                    wol._machine = machine;
                    wol._workCenter = machine.WorkCenter;
                });
        }

        public static DbSet<T> Load(WorkCenter workCenter)
        {
            // Unlike Select, this runs the query at once and returns the loaded set.
            return Where(el => el.WorkCenterId == workCenter.Id).OnLoad(el => el._workCenter = workCenter)
                .Load();
        }

        public static DbSet<T> Load(Employee employee)
        {
            return Where(labor => labor.EmployeeId == employee.Id)
                .OnLoad(el => el._employee = employee)
                .Load();
        }
        #endregion
    }
}
