/*
 * Checks against the test MariaDB that an existing table follows a changed mapping. Two classes
 * map the same Part table, and creating it through the newer one must alter it while keeping its
 * row. A second test moves a table with its rows between schemas.
 */
using Worm;
using Xunit;

namespace Manufacture.Tests.Worm
{
    public class SchemaUpdateTests
    {
        [DbTable("Part")]
        public class PartV1 : DbObject<PartV1>
        {
            [DbField(20)] public string Name { get; set; }
            [DbField] public int Qty { get; set; }
            [DbField(FieldFlags.Nullable)] public int? Obsolete { get; set; }
        }

        /// <summary>
        /// Differs from PartV1 by a longer indexed Name, a decimal Qty, an added bool and no
        /// Obsolete column.
        /// </summary>
        [DbTable("Part")]
        public class PartV2 : DbObject<PartV2>
        {
            [DbField(200, FieldFlags.Indexed)] public string Name { get; set; }
            [DbField(18, 4)] public decimal Qty { get; set; }
            [DbField] public bool Added { get; set; }
        }

        [Fact]
        public void UpdateTable_BringsAnExistingTableToTheChangedMapping()
        {
            TestDatabase.Fresh<PartV1>("OrmSchema").CreateTable();
            Assert.True(new PartV1 { Name = "bolt", Qty = 7, Obsolete = 1 }.Save().Succeed);
            var v2 = DbObject<PartV2>.Adapter;
            v2.Provider = DbObject<PartV1>.Provider;
            v2.TableSchema = "OrmSchema";

            var result = v2.CreateTable();

            Assert.True(result.Succeed, result.ToString());
            Assert.False(v2.FieldExists("Obsolete"));
            var part = DbObject<PartV2>.Get(p => p.Name == "bolt");
            Assert.Equal(7m, part.Qty);
            Assert.False(part.Added);
            // A name of 150 characters is longer than V1's limit of 20, and 1.25 needs a decimal
            // Qty, so saving and rereading them shows that the columns were changed.
            part.Name = new string('x', 150);
            part.Qty = 1.25m;
            Assert.True(part.Save().Succeed);
            Assert.Equal(1.25m, DbObject<PartV2>.Get(part.Id).Qty);
            Assert.True(v2.IsTableUpToDate());
        }

        [Fact]
        public void TransferFromSchema_MovesTheTableWithItsRows()
        {
            var adapter = TestDatabase.Fresh<PartV1>("OrmOld");
            TestDatabase.Fresh<PartV1>("OrmNew");
            adapter.TableSchema = "OrmOld";
            adapter.CreateTable();
            Assert.True(new PartV1 { Name = "nut", Qty = 3 }.Save().Succeed);

            // Switching to OrmNew makes it the target, so the later read goes through the new
            // schema.
            adapter.TableSchema = "OrmNew";
            Assert.True(adapter.Provider.TransferFromSchema("OrmOld", adapter).Succeed);

            Assert.Equal(3, DbObject<PartV1>.Get(p => p.Name == "nut").Qty);
            Assert.False(adapter.Provider.TableExists("OrmOld.Part"));
        }
    }
}
