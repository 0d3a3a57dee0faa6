/*
 * Maps employee records to the Employee table: names, a record number, an hourly rate and two
 * keycard numbers. The employee's labor rows and timesheet rows are loaded through LaborBase.Load
 * the first time each collection is read, and then kept. Clear drops both kept collections so they
 * load again. OnBeforeSave records an error for each missing number, first name or last name on
 * employees that are not temporary.
 */
using System;
using Worm;
using Worm.Authentication;

namespace Lorvirix.Manufacture.Business
{
    /// <summary>
    /// Records map to the Employee table, and access is tied to the Permission.Employees value.
    /// </summary>
    [DbTable("Employee")]
    [Permission((int)Permission.Employees)]
    public class Employee : MRPObjectBase<Employee>
    {
        private string _firstName;
        private string _lastName;
        DbSet<EmployeeLabor> _employeeLabors;
        DbSet<EmployeeTimeSheet> _employeeTimeSheets;

        /// <summary>
        /// Imię
        /// </summary>
        [DbField("ShortName", 100, FieldFlags.Indexed)]
        public string FirstName
        {
            get { return _firstName; }
            // Only the two name properties go through Set with their property name; the other
            // stored values below are plain auto-properties and call nothing on assignment.
            set { Set(ref _firstName, value, nameof(FirstName)); }
        }

        /// <summary>
        /// Nazwisko
        /// </summary>
        [DbField("Name", Int32.MaxValue, FieldFlags.Protected)]
        public string LastName
        {
            get { return _lastName; }
            set { Set(ref _lastName, value, nameof(LastName)); }
        }

        /// <summary>
        /// Numer ewidencyjny pracownika
        /// </summary>
        [DbField]
        public string EmployeeNr { get; set; }

        /// <summary>
        /// Stawka roboczogodziny
        /// </summary>
        [DbField(20, 4)]
        public decimal Cost { get; set; }

        /// <summary>
        /// Numer karty pracownika nr 1
        /// </summary>
        [DbField(FieldFlags.Protected | FieldFlags.Indexed)]
        public string Keycard1 { get; set; }

        /// <summary>
        /// Numer karty pracownika nr 2
        /// </summary>
        [DbField(FieldFlags.Protected | FieldFlags.Indexed)]
        public string Keycard2 { get; set; }

        /// <summary>
        /// Wykonania czasu pracy na Zleceniu Produkcyjnym
        /// </summary>
        public DbSet<EmployeeLabor> EmployeeLabors
        {
            // Loaded once on first read and cached in the field; later reads return the same set
            // until Clear sets the field back to null.
            get { return _employeeLabors ?? (_employeeLabors = LaborBase<EmployeeLabor>.Load(this)); }
        }

        /// <summary>
        /// Pozycje Ewidencji Czasu Pracy
        /// </summary>
        public DbSet<EmployeeTimeSheet> EmployeeTimeSheets
        {
            // Same lazy pattern as EmployeeLabors, but for EmployeeTimeSheet rows, in a separate
            // cache.
            get { return _employeeTimeSheets ?? (_employeeTimeSheets = LaborBase<EmployeeTimeSheet>.Load(this)); }
        }

        /// <summary>
        /// Pełna nazwa pracownika
        /// </summary>
        public string EmployeeName => LastName + " " + FirstName;

        public override void Clear()
        {
            base.Clear();
            // Runs after base.Clear so that both collections are loaded fresh on their next read
            // instead of returning data loaded before the clear.
            _employeeTimeSheets = null;
            _employeeLabors = null;
        }

        protected override void OnBeforeSave(Result result)
        {
            // Temporary objects skip validation, so none of the errors below is recorded for them.
            if (IsTemp)
                return;
            // Each check adds its own error instead of returning early, so an employee missing all
            // three values gets three messages. string.IsNullOrEmpty passes whitespace-only text,
            // so "  " counts as present.
            if (string.IsNullOrEmpty(EmployeeNr))
                result.AddError("Nie podano Numeru Ewidencyjnego Pracownika!");
            if (string.IsNullOrEmpty(FirstName))
                result.AddError("Nie podano imienia Pracownika!");
            if (string.IsNullOrEmpty(LastName))
                result.AddError("Nie podano nazwiska Pracownika!");
        }

        public override string ToString()
        {
            // Returns EmployeeName, which puts the last name before the first name. A null part
            // concatenates as an empty string, so a missing first name leaves a trailing space.
            return EmployeeName;
        }
    }
}
