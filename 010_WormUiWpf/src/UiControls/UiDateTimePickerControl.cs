/*
 * Date-and-time editor that keeps all of the date picker's setup and changes only the drop-down
 * style, through the GetSettingsStyle override.
 */
using DevExpress.Xpf.Editors;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>Date picker whose drop-down also sets the time.</summary>
    public class UiDateTimePickerControl : UiDatePickerControl
    {
        public UiDateTimePickerControl(UiDateTimePicker uiDateTimePicker, object obj)
            : base(uiDateTimePicker, obj)
        {
        }

        protected override BaseEditStyleSettings GetSettingsStyle() => new DateEditNavigatorWithTimePickerStyleSettings();
    }
}
