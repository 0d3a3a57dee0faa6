/*
 * Tests the XML export and import of database rows against the shared Core2 database. The first
 * test saves two roles and exports the Role table to a temporary file. It then changes one role
 * and deletes the other, and loads the file back: rows that still exist get their exported values
 * again, and the deleted row is inserted again. The second test loads a file that names a type
 * nobody knows and checks how the reader reports it. Each test deletes its file in a finally
 * block.
 */
using System;
using System.IO;
using Manufacture.Tests.Worm.Core2;
using Worm;
using Worm.Authentication;
using Worm.Ui.Usability;
using Xunit;

namespace Manufacture.Tests.Usability
{
    /// <summary>Menu "Xml › Eksport danych" and "Import danych": rows written to a file and saved back.</summary>
    [Collection("Core2")]
    public class XmlImportTests
    {
        /// <summary>
        /// The fixture is only requested so xUnit builds and installs the Core2 database before
        /// these tests run.
        /// </summary>
        public XmlImportTests(Core2Database db) { }

        [Fact]
        public void Import_UpdatesRowsStillThere_AndInsertsRemovedOnes()
        {
            // Six hex characters from a new Guid keep the role names and the file name apart from
            // other runs against the same database.
            var tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            var kept = new Role { Name = "Jakość " + tag, IsUnit = true };
            var removed = new Role { Name = "Serwis " + tag };
            Assert.True(kept.Save().Succeed && removed.Save().Succeed);
            var path = Path.Combine(Path.GetTempPath(), "export-" + tag + ".xml");
            try
            {
                // At this point the file holds every Role row as it was, including both roles
                // saved above.
                Assert.True(DbXmlWriter.Save(path, new TableAdapter[] { DbObject<Role>.Adapter }).Succeed);
                kept.Name = "Zmieniona " + tag;
                kept.IsUnit = false;
                // Both changes come after the export, so the file now differs from the table in
                // one updated row and one missing row.
                Assert.True(kept.Save().Succeed && removed.Delete().Succeed);

                var loadResult = new Result();
                var reader = DbXmlReader.Load(path, loadResult);
                Assert.True(loadResult.Succeed, loadResult.ToString());
                // The file holds one more role than the table now has, because one exported row
                // was deleted.
                Assert.Equal(DbObject<Role>.All().Load().Count + 1, reader.ObjectsCount);
                Assert.True(reader.Save().Succeed);

                // The changed role is found by its Id. After the import it carries the exported
                // name and IsUnit value again.
                var restored = DbObject<Role>.Get(r => r.Id == kept.Id);
                Assert.Equal("Jakość " + tag, restored.Name);
                Assert.True(restored.IsUnit);
                // The deleted role is looked up by name, so the check does not depend on which Id
                // the reinserted row gets.
                Assert.NotNull(DbObject<Role>.Get(r => r.Name == "Serwis " + tag));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void Load_OfAnUnknownType_ReportsIt()
        {
            var path = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N") + ".xml");
            // The only Table element names a type that matches no registered table.
            File.WriteAllText(path, "<DbObjects><Table Type=\"Nie.Ma.Takiego\"><Object /></Table></DbObjects>");
            try
            {
                var result = new Result();
                // An unknown type yields zero loaded objects rather than an exception. The
                // result's text names the unresolved type.
                Assert.Equal(0, DbXmlReader.Load(path, result).ObjectsCount);
                Assert.Contains("Nie.Ma.Takiego", result.ToString());
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
