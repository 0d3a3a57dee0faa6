namespace Lorvirix.Manufacture.Schedule.CalendarDef {
    /// <summary>
    /// Hosts the calendar templates editor; the caller runs CalendarTemplatesControl.Init.
    /// </summary>
    public partial class CalendarTemplatesWindow {
        public CalendarTemplatesWindow() { InitializeComponent(); }
    }
}
