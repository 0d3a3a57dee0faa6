/*
 * Tests queries built from UI filters and report data sets on a Tool table.
 * UiHelper.SelectDbObjects turns active filters into a DbSet. That set can test objects in memory
 * with IsMatch and can be reloaded. DataSet runs a raw SQL query whose parameters come from its
 * Parameter() report filters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Worm;
using Worm.Ui.Core;
using DataSet = Worm.Ui.Core.Reports.DataSet;
using Xunit;

namespace Manufacture.Tests.Worm.Framework
{
    public class QueryHelperTests
    {
        [DbTable("Tool")]
        public class Tool : DbObject<Tool>
        {
            [DbField(50)]
            public string Code { get; set; }

            [DbField]
            public int Size { get; set; }

            [DbField]
            public DateTime Bought { get; set; }
        }

        /// <summary>
        /// Saves a tool and fails the test if the save fails.
        /// </summary>
        private static Tool Save(string code, int size, DateTime bought)
        {
            var tool = new Tool { Code = code, Size = size, Bought = bought };
            Assert.True(tool.Save().Succeed);
            return tool;
        }

        [Fact]
        public void ViewFiltersSelectObjectsByName_AndTheSetReloadsAndMatchesByItsQuery()
        {
            TestDatabase.Fresh<Tool>("FwQuery").CreateTable();
            Save("A1", 5, DateTime.Today);
            Save("A2", 5, DateTime.Today.AddDays(-40));
            Save("B3", 9, DateTime.Today);
            Save("B4", 1, DateTime.Today);
            // With these data only B3 passes. Between(2,9) keeps A1, A2 and B3 (bounds included),
            // and In(A2,B3,B5) keeps A2 and B3. Period(ThisMonth) drops A2, bought 40 days ago.
            // The last filter, marked false, is not applied; otherwise Equals(A1) would leave
            // nothing.
            var filters = new List<UiFilter>
            {
                new UiFilter("Size", "Rozmiar", "Between(2,9)", null, true),
                new UiFilter("Code", "Kod", "In(A2,B3,B5)", null, true),
                new UiFilter("Bought", "Data", "Period(ThisMonth)", null, true),
                new UiFilter("Code", "Kod", "Equals(A1)", null, false)
            };

            var set = (DbSet<Tool>)UiHelper.SelectDbObjects(typeof(Tool).FullName, filters).Load();
            Assert.Equal(new[] { "B3" }, set.Select(t => t.Code));

            // IsMatch checks an unsaved object against the set's query: size 3 passes
            // Between(2,9), size 1 does not.
            Assert.True(set.IsMatch(new Tool { Code = "B5", Size = 3, Bought = DateTime.Today }));
            Assert.False(set.IsMatch(new Tool { Code = "B5", Size = 1, Bought = DateTime.Today }));
            var added = new List<Tool>();
            // A Reload does not call the OnAdd callback, so the list stays empty even though B5
            // enters the set.
            set.OnAdd(added.Add);
            Save("B5", 3, DateTime.Today);
            set.Reload();
            Assert.Equal(new[] { "B3", "B5" }, set.Select(t => t.Code).OrderBy(c => c));
            Assert.Empty(added);

            Assert.Equal(9, DbObject<Tool>.All().Max(t => t.Size));
            // Max over an empty selection gives 0 rather than throwing.
            Assert.Equal(0, DbObject<Tool>.Where(t => t.Size > 100).Max(t => t.Size));
            // A where clause given as text, ordered by Code: B3 has size 9 and is left out by
            // "Size < 9".
            var ordered = UiHelper.SelectDbObjects(typeof(Tool).FullName, "Size < 9", null, "Code").Load().Cast<Tool>();
            Assert.Equal(new[] { "A1", "A2", "B4", "B5" }, ordered.Select(t => t.Code));
        }
    
        [Fact]
        public void DataSetRunsItsQueryWithTheReportFiltersAsParameters()
        {
            var adapter = TestDatabase.Fresh<Tool>("FwDataSet");
            adapter.CreateTable();
            // Factory.Provider is pointed at the test table's provider before the data set runs
            // its query.
            Factory.Provider = adapter.Provider;
            Save("A1", 1, DateTime.Today);
            Save("B9", 9, DateTime.Today);
            Save("C5", 5, DateTime.Today);
            var set = new DataSet { Name = "Narzędzia", Query = "SELECT Code FROM " + adapter.Provider.ObjectName(adapter.TableName) + " WHERE Size >= @MinSize AND Code IN (@Codes) ORDER BY Code" };
            // FieldType Int32 turns the argument "5" into an integer for @MinSize.
            set.ReportFilters.Add(new UiFilter("MinSize", "Od", "Parameter()", null, true) { FieldType = "Int32", ExpressionArguments = "5" });
            // The comma-separated list fills @Codes in the IN clause. With MinSize 5, A1 (size 1)
            // drops out, leaving B9 and C5.
            set.ReportFilters.Add(new UiFilter("Codes", "Kody", "Parameter()", null, true) { ExpressionArguments = "A1,B9,C5" });

            var result = new Result();
            var table = set.GetTable(result);
            Assert.True(result.Succeed, result.ToString());
            Assert.Equal(new[] { "B9", "C5" }, table.Rows.Cast<DataRow>().Select(r => (string)r["Code"]));
            // Both Parameter() filters count as parameter filters.
            Assert.Equal(2, set.ParameterFilters.Count());
        }
    }
}
