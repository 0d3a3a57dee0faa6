/*
 * Tests revisions of a Part. SaveIfChanged writes a revision only when the object differs from its
 * last one. Each revision keeps a copy of the object as it was. SaveOnDelete adds a revision
 * marked as deleted.
 */
using System.Linq;
using Worm;
using Worm.Revisions;
using Xunit;

namespace Manufacture.Tests.Worm.Core2
{
    [Collection("Core2")]
    public class RevisionTests
    {
        public RevisionTests(Core2Database db) { }

        [Fact]
        public void RevisableChange_WritesARevision_AndNoChangeWritesNone()
        {
            var part = new Part { Code = "R1", Price = 10m };
            part.Save();
            // The first call writes the initial revision. The second sees no change and writes
            // none, which leaves one revision.
            Assert.True(Revision.SaveIfChanged(part).Succeed);
            Assert.True(Revision.SaveIfChanged(part).Succeed);
            Assert.Single(part.Revisions);

            part.Price = 12.5m;
            part.Save();
            // The price went from 10 to 12.5, so this call writes a second revision with the given
            // description.
            Assert.True(Revision.SaveIfChanged(part, description: "cena").Succeed);
            var revisions = part.Revisions;
            Assert.Equal(2, revisions.Count);
            Assert.Equal("cena", revisions.Last().Description);
            // Each revision's DbObject holds the price at that moment: 12.5 in the newest
            // revision, 10 in the first.
            Assert.Equal(12.5m, ((Part)revisions.Last().DbObject).Price);
            Assert.Equal(10m, ((Part)revisions.First().DbObject).Price);

            // Only a deletion revision is written here. The part row itself is not deleted.
            Assert.True(Revision.SaveOnDelete(part).Succeed);
            Assert.True(part.Revisions.Last().IsDeleted);
        }
    }
}
