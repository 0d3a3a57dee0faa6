/*
 * A package issue booked against an employee's labor entry. It shares the PackageIssue table with
 * PackageRead, and the two are told apart by whether EmployeeLaborId is set. The constructor takes
 * the work center and the date from the labor entry. Load returns one employee's issues that fall
 * on a single calendar day.
 */
using System;
using System.Linq;
using Worm;
using System.ComponentModel.DataAnnotations;
using System.CodeDom.Compiler;
using Lorvirix.Manufacture.Business;

namespace Lorvirix.Manufacture.Business
{
    [Serializable()]
    [DbTable("PackageIssue", "(EmployeeLaborId IS NOT NULL)")]
    public class PackageIssue : PackageIssueBase<PackageIssue>
    {
        public PackageIssue()
            : base()
        {
        }

        public PackageIssue(Package package, EmployeeLabor labor)
            : base(package)
        {
            WorkCenter = labor.WorkCenter;
            // The setter also writes EmployeeLaborId, and a non-null id is what places the row
            // under this class's table filter.
            EmployeLabor = labor;
            Date = labor.StartDate;
        }

        private EmployeeLabor _employeLabor;
        [DbForeignKey("EmployeeLaborId")]
        public EmployeeLabor EmployeLabor
        {
            get { return _employeLabor ?? (_employeLabor = DbObject<EmployeeLabor>.Get(EmployeeLaborId)); }
            set
            {
                _employeLabor = value;
                EmployeeLaborId = _employeLabor == null ? NullId : _employeLabor.Id;
            }
        }
        private Employee _employee;
        public Employee Employee
        {
            get
            {
                var employeLabor = EmployeLabor;
                // The employee is cached on first read, so assigning a different EmployeLabor
                // afterwards does not change the value returned.
                return _employee ?? (_employee = employeLabor == null ? null : employeLabor.Employee);
            }
        }

        public static DbSet<PackageIssue> Load(Employee employee, DateTime issueDate)
        {
            // The range is half-open: an issue date of 14:30 gives the window from 00:00 that day
            // up to, but not including, 00:00 the next day.
            DateTime dayStart = issueDate.Date;
            DateTime nextDay = dayStart.AddDays(1);
            return DbObject<PackageIssue>.Where(pi => pi.EmployeLabor.EmployeeId == employee.Id && pi.Date >= dayStart && pi.Date < nextDay).Load();
        }
    }
}
