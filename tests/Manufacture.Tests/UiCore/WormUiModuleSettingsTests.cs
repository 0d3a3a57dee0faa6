/*
 * Checks that WormUiModule settings round-trip through a freshly created Setting table. Values
 * that are changed and saved survive ReloadSettings, and CreateDefault leaves an already stored
 * value in place. A second test checks that password rules assigned to UiHelper reject a weak
 * password with one message per broken rule.
 */
using Manufacture.Tests.Worm;
using Worm.Settings;
using Worm.Ui.Core;
using Xunit;

namespace Manufacture.Tests.UiCore
{
    [Collection("Core2")]
    public class WormUiModuleSettingsTests
    {
        [Fact]
        public void SettingsSavedAreReadBackAfterReload()
        {
            Assert.True(TestDatabase.Fresh<Setting>("uicore").CreateTable().Succeed);
            WormUiModule.ReloadSettings();
            // On an empty table the float precision falls back to 2.
            Assert.Equal(2, WormUiModule.Settings.DefaultFloatPrecision);
            Assert.True(WormUiModule.Settings.CreateDefault("UiCore.Mode", "A", "Tryb").Succeed);

            WormUiModule.Settings.DefaultFloatPrecision = 4;
            WormUiModule.Settings.Set("UiCore.Mode", "B");
            Assert.True(WormUiModule.Settings.Save().Succeed);
            WormUiModule.ReloadSettings();

            Assert.Equal((4, "B"), (WormUiModule.Settings.DefaultFloatPrecision, WormUiModule.Settings.Get<string>("UiCore.Mode")));
            // Creating the default again succeeds but keeps B, as read directly through Setting.
            Assert.True(WormUiModule.Settings.CreateDefault("UiCore.Mode", "C", "Tryb").Succeed);
            Assert.Equal("B", Setting.GetValue<string>("UiCore.Mode"));
        }

        [Fact]
        public void StoredPasswordRulesRefuseAWeakPassword()
        {
            Assert.True(TestDatabase.Fresh<Setting>("uicore").CreateTable().Succeed);
            UiHelper.PasswordRequirement = new PasswordRequirement { MinimumPasswordLength = 6, RequiredDigits = true, RequiredMultiCaseLetters = true };

            var rules = UiHelper.PasswordRequirement;

            // abc breaks the length, digit and mixed-case rules, giving three messages; Abcdef1
            // meets all three.
            Assert.Equal(3, rules.Validate("abc").Messages.Count);
            Assert.True(rules.Validate("Abcdef1").Succeed);
        }
    }
}
