/*
 * Tests time sheets and labour records. The constructor creates the feature tables if they are
 * missing, because Hire stores each employee's group as the Grupa feature. One test fills a sheet
 * from a group and shift and copies it with its rows. Another copies a process. A third shows that
 * an employee row on a sheet without a shift spans the sheet's labour time and needs an employee.
 * The last uses a LaborPlant: a sheet booking routing-line labour books it once after a failed
 * save, and UpdateEmployeesLabors pushes quantity, scrap and finish time onto employee labours.
 */
using System;
using System.Linq;
using Lorvirix.Manufacture.Business;
using Worm;
using Worm.Features;
using Xunit;
using static Manufacture.Tests.Business.LaborPlant;

namespace Manufacture.Tests.Business
{
    /// <summary>004 labour: time sheets filled from an employee group, copied, dated by shift; work-order labour pushed onto employee labours.</summary>
    [Collection("Business")]
    public class LaborTests
    {
        public LaborTests(BusinessDatabase db)
        {
            // Tables are only created when missing, so each new instance of the class skips this.
            foreach (var adapter in new TableAdapter[] { FeatureDef.Adapter, Feature.Adapter })
                if (!adapter.TableExists())
                    Ok(adapter.UpdateTable());
        }

        /// <summary>
        /// With a null group, no feature is set. The features are saved with their own call after
        /// the employee is saved.
        /// </summary>
        private static Employee Hire(string nr, string group)
        {
            var employee = new Employee { EmployeeNr = nr, FirstName = "Jan", LastName = "Nowak" + nr };
            Ok(employee.Save());
            if (group != null)
            {
                employee.Features["Grupa"].SetValue(group);
                Ok(employee.Features.Save());
            }
            return employee;
        }

        [Fact]
        public void TimeSheet_AddsTheGroupsEmployeesOnItsShift_AndIsCopiedWithThem()
        {
            // The Grupa definition is created only if an earlier run has not already made it.
            if (FeatureDef.Get(typeof(Employee), "Grupa") == null)
                Assert.NotNull(FeatureDef.Create<Employee, string>("Grupa"));
            // Two employees are in Tokarnia, one is in another group and one has no group, so the
            // group filter can be seen in the result.
            Employee anna = Hire("T1", "Tokarnia"), piotr = Hire("T2", "Tokarnia");
            Hire("T3", "Spawalnia");
            Hire("T4", null);
            var sheet = new TimeSheet { SheetDate = new DateTime(2026, 3, 2), Shift = "Zmiana III", GroupName = "Tokarnia", Description = "noc" };
            Ok(sheet.Save());

            // Only the two Tokarnia employees are added.
            Ok(sheet.AddEmployeesFromGroup());

            var rows = EmployeeTimeSheet.Select(sheet).Load();
            Assert.Equal(new[] { anna.Id, piotr.Id }, rows.Select(r => r.EmployeeId).OrderBy(id => id));
            // Zmiana III gives every row a start at 22:00 on the sheet's date and a finish at
            // 06:00 the next day.
            Assert.All(rows, r => Assert.Equal((new DateTime(2026, 3, 2, 22, 0, 0), (DateTime?)new DateTime(2026, 3, 3, 6, 0, 0)), (r.StartDate, r.FinishDate)));

            Ok(TimeSheet.CopyTimeSheet(sheet));
            // The copy is found by the source's description with " kopia" appended: "noc" becomes
            // "noc kopia".
            var copy = DbObject<TimeSheet>.Where(t => t.Description == "noc kopia").Get();
            Assert.Equal(2, EmployeeTimeSheet.Select(copy).Count());
            // The source keeps its own two rows after the copy.
            Assert.Equal(2, EmployeeTimeSheet.Select(sheet).Count());
        }

        [Fact]
        public void CreateProcessCopy_SavesTheCopyWithTheSourcesWorkCentresAndNorms()
        {
            // A process with its work centre and a norm of its machine (no BOM: the demo version's thirty are shared)
            var center = new WorkCenter { Shortcut = BusinessDatabase.Code("WC"), Name = "Gniazdo" };
            Ok(center.Save());
            var machine = new Machine { Shortcut = BusinessDatabase.Code("M"), Name = "Maszyna", WorkCenter = center };
            Ok(machine.Save());
            // Only the single WorkCenter is set here. The copy's WorkCenters list is expected to
            // hold that centre.
            var process = new Process { Shortcut = BusinessDatabase.Code("P"), Name = "Proces", WorkCenter = center };
            process.Norms.Add(new Norm { MachineId = machine.Id, WorkCenterId = center.Id, CycleTime = TimeSpan.FromMinutes(6), ItemsPerCycle = 1 });
            Ok(process.Save());

            // The copy comes back in Data and is read again from the database to check what was
            // saved.
            var copied = process.CreateProcessCopy();

            Ok(copied);
            var copy = DbObject<Process>.Where(p => p.Id == ((Process)copied.Data).Id).Get();
            Assert.Equal(new[] { center.Id }, copy.WorkCenters.Select(wc => wc.Id));
            Assert.Equal(new[] { (machine.Id, TimeSpan.FromMinutes(6)) }, copy.Norms.Select(n => (n.MachineId, n.CycleTime)));
        }

        [Fact]
        public void EmployeeTimeSheet_WithoutAShiftLastsTheSheetsLaborTime_AndNeedsAnEmployee()
        {
            // A sheet starting at 07:30 with six hours of labour and no shift.
            var sheet = new TimeSheet { SheetDate = new DateTime(2026, 3, 4, 7, 30, 0), LaborTime = TimeSpan.FromHours(6) };
            Ok(sheet.Save());
            var row = new EmployeeTimeSheet { TimeSheet = sheet };
            // The row's times default to 07:30 through 13:30.
            Assert.Equal((sheet.SheetDate, (DateTime?)sheet.SheetDate.AddHours(6)), (row.StartDate, row.FinishDate));
            // No employee is set, so the row's save fails.
            Assert.True(row.Save().Fail);
        }

        [Fact]
        public void UpdateEmployeesLabors_CopiesTheWorkOrderLaborOntoItsEmployeeLabors()
        {
            var plant = new LaborPlant("LAB");
            // A time sheet that books the routing line's labour, saved again after a failed save, books it once.
            var sheet = new TimeSheet { SheetDate = new DateTime(2026, 3, 5), WorkOrder = plant.WorkOrder, WorkCenter = plant.WorkCenter, Shift = new string('x', 151) };
            // Marks the only routing line to be booked.
            sheet.RoutingLines.Single().ToIssue = true;
            Assert.True(sheet.Save().Fail);
            sheet.Shift = null;
            Ok(sheet.Save());
            // One labour record of 10, the line's quantity, shows the failed save left nothing for
            // the second save to add to.
            Assert.Equal(new[] { 10m }, WorkOrderLabor.Select(plant.Routing).Load().Select(l => l.LaborQty));

            var employee = Hire("L1", null);
            // A labour of 4 with one employee labour of 4.
            var labor = new WorkOrderLabor { WorkOrderLine = plant.Line, RoutingLine = plant.Routing, LaborQty = 4, StartDate = new DateTime(2026, 3, 2, 6, 0, 0) };
            labor.EmployeeLabors.Add(new EmployeeLabor { WorkOrderLabor = labor, Employee = employee, WorkCenter = plant.WorkCenter, Quantity = 4 });
            Ok(labor.Save());

            labor.LaborQty = 6;
            labor.ScrapQty = 1;
            labor.FinishDate = new DateTime(2026, 3, 2, 9, 0, 0);
            // Quantity 6, scrap 1 and the 09:00 finish are copied onto the employee labour before
            // the save writes both.
            labor.UpdateEmployeesLabors();
            Ok(labor.Save());

            var stored = DbObject<EmployeeLabor>.Where(l => l.WorkOrderLaborId == labor.Id).Load().Single();
            Assert.Equal((6m, 1m, (DateTime?)new DateTime(2026, 3, 2, 9, 0, 0)), (stored.Quantity, stored.ScrapQty, stored.FinishDate));
            // Deleting the reloaded labour record fails.
            Assert.True(DbObject<WorkOrderLabor>.Where(l => l.Id == labor.Id).Get().Delete().Fail);
        }
    }
}
