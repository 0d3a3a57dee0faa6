using System;
using System.Linq;
using Hydra.Enova;
using Lorvirix.Manufacture.Business;
using Worm;
using Xunit;
using static Manufacture.Tests.Business.LaborPlant;

namespace Manufacture.Tests.Business
{
    /// <summary>
    /// 004 MES packages of a routing line: issued by an employee, read on a work centre, filled with lots. (Package.Generate is
    /// blocked: Worm's Validate, 011 DbObject.cs:116, refuses the empty Required Shortcut before Package.OnBeforeSave makes it.)
    /// </summary>
    [Collection("Business")]
    public class PackageTests
    {
        public PackageTests(BusinessDatabase db) { }

        [Fact]
        public void Package_IsIssuedReadAndFilled_AsLaborOfItsRoutingLine()
        {
            var plant = new LaborPlant("PKG");
            var routing = plant.Routing;
            var employee = new Employee { EmployeeNr = "P1", FirstName = "Ewa", LastName = "Kowal" };
            Ok(employee.Save());
            var package = new Package(routing, 4) { Shortcut = "PK/1" };
            Ok(package.Save());
            var date = new DateTime(2026, 3, 2, 8, 0, 0);

            Ok(package.Issue(employee, null, date, 3, 1));
            Ok(package.Read(plant.WorkCenter, date.AddHours(1)));
            Assert.True(package.Read(new WorkCenter { Shortcut = "INNE" }, date).Fail);
            package.AddItem(new LotGroup { Shortcut = "L-7", ArticleId = plant.Product.ArticleId.Value }, plant.Product.Article, 2.5);
            Ok(package.Save());

            var loaded = Package.Load(routing).Single();
            Assert.Equal((1, 1), (loaded.IssueCount, loaded.ReadCount));
            Assert.Equal(("L-7", 2.5), loaded.Items.Select(i => (i.LotShortcut, i.Quantity)).Single());
            var labors = DbObject<WorkOrderLabor>.Where(l => l.RoutingLineId == routing.Id).Load().OrderBy(l => l.Id).ToList();
            Assert.Equal(new[] { (3m, 1m), (4m, 0m) }, labors.Select(l => (l.LaborQty, l.ScrapQty)));
            var employeeLabor = DbObject<EmployeeLabor>.Where(l => l.WorkOrderLaborId == labors[0].Id).Load().Single();
            Assert.Equal((employee.Id, 3m, date), (employeeLabor.EmployeeId, employeeLabor.Quantity, employeeLabor.StartDate));
        }
    }
}
