/*
 * Window hosting a calendars control; the constructor only builds the XAML, so the control is
 * initialized only when Init is called.
 */
using System.Windows;
using Worm.Ui.Wpf;

namespace Lorvirix.Manufacture.Schedule.CalendarDef {
    public partial class CalendarsWindow {
        #region Construct

        public CalendarsWindow() { InitializeComponent(); }

        #endregion

        public void Init() { CalendarsControl.Init(null, false); }
    }
}
