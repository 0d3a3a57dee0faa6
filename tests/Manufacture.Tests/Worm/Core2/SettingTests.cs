using Worm;
using Worm.Authentication;
using Worm.Settings;
using Xunit;

namespace Manufacture.Tests.Worm.Core2
{
    [Collection("Core2")]
    public class SettingTests
    {
        public SettingTests(Core2Database db) { }

        [Fact]
        public void Setting_IsSavedAndReadBack()
        {
            Assert.Equal(7, Setting.GetValue("Test.Number", 7));
            Assert.True(Setting.SetValue("Test.Number", 42, "liczba").Succeed);
            Assert.True(Setting.SetValue("Test.Number", 43).Succeed);
            Assert.Equal(43, Setting.GetValue("Test.Number", 0));
            Assert.Equal(1, DbObject<Setting>.Where(s => s.Key == "Test.Number").Count());
            Assert.Equal("liczba", DbObject<Setting>.Get(s => s.Key == "Test.Number").Description);

            Setting.SetValue(5, "Test.Number", 1);
            Assert.Equal(1, Setting.GetValue(5, "Test.Number", 0));
            Assert.Equal(43, Setting.GetValue("Test.Number", 0));

            var part = new Part { Code = "S1" };
            part.Save();
            Setting.SetValue("Test.Part", part);
            Setting.SetValue("Test.Rights", AccessRights.Delete);
            Assert.Equal(part.Id, Setting.GetValue<Part>("Test.Part").Id);
            Assert.Equal(AccessRights.Delete, Setting.GetValue<AccessRights>("Test.Rights"));
        }
    }
}
