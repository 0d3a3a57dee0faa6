using Worm;
using Worm.Features;
using Xunit;

namespace Manufacture.Tests.Worm.Core2
{
    [Collection("Core2")]
    public class FeatureTests
    {
        public FeatureTests(Core2Database db) { }

        [Fact]
        public void FeatureValue_IsStoredAndReadOnItsObject()
        {
            Assert.NotNull(FeatureDef.Create<Part, decimal>("Dlugosc"));
            var part = new Part { Code = "F1" };
            part.Save();
            var other = new Part { Code = "F2" };
            other.Save();

            part.Features["Dlugosc"].SetValue(12.5m);
            Assert.True(part.Features.Save().Succeed);

            var loaded = DbObject<Part>.Get(part.Id);
            Assert.Equal(12.5m, loaded.Features["Dlugosc"].GetValue<decimal>());
            Assert.Equal(12.5m, loaded.Features["Dlugosc"].Value);
            Assert.Null(DbObject<Part>.Get(other.Id).Features["Dlugosc"].ValueText);
            Assert.Null(loaded.Features["Brak"]);
        }
    }
}
