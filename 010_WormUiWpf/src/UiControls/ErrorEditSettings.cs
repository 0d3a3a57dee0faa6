/*
 * Declares a text edit settings type with no members beyond its base.
 */
using DevExpress.Xpf.Editors.Settings;

namespace Worm.Ui.Wpf.UiControls
{
    internal class ErrorEditSettings : TextEditSettings
    {
        public ErrorEditSettings()
        {
        }
    }
}
