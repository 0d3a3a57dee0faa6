/*
 * Tests the application log against the Core2 schema. A line is written with its type and
 * workstation, and no line is written while the System.UseApplicationLog setting is false.
 */
using Worm;
using Worm.Settings;
using Manufacture.Tests.Worm.Core2;
using Xunit;

namespace Manufacture.Tests.Worm.Framework
{
    [Collection("Core2")]
    public class ApplicationLogTests
    {
        public ApplicationLogTests(Core2Database db)
        {
            // The ApplicationLog table is recreated empty in the Core2 schema before each test, so
            // the count below starts from this test's lines.
            TestDatabase.Fresh<ApplicationLog>(Core2Database.Schema).CreateTable();
        }

        [Fact]
        public void LogLineIsWritten_UnlessTheSettingTurnsTheLogOff()
        {
            Assert.True(ApplicationLog.Create("Zmiana hasła dla jan", ResultMessageType.Success).Succeed);
            var line = DbObject<ApplicationLog>.Get(l => l.Message == "Zmiana hasła dla jan");
            Assert.Equal(ResultMessageType.Success, line.Type);
            Assert.Equal(Factory.WorkstationId, line.WorkstationId);

            // The setting is switched off here and switched back on in finally, since the Setting
            // table is shared with the other Core2 tests.
            Setting.SetValue("System.UseApplicationLog", false);
            try
            {
                ApplicationLog.Create("Użytkownik jan zalogował się do systemu!");
                // The count stays at 1, so no line was written for the second call.
                Assert.Equal(1, DbObject<ApplicationLog>.All().Count());
            }
            finally
            {
                Setting.SetValue("System.UseApplicationLog", true);
            }
        }
    }
}
