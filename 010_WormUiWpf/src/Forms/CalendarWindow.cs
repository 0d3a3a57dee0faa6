/*
 * Date-range dialog whose OK handler sets ClosedCorrectly and closes only when both dates are
 * picked and the start is not after the end. Otherwise it shows a message and stays open.
 */
using System.Windows;
using System.Windows.Input;

namespace Worm.Ui.Wpf.Forms
{
    public partial class CalendarWindow
    {
        public CalendarWindow()
        {
            InitializeComponent();
            
        }

        /// <summary>
        /// Stays false when the window is closed in any way other than a valid OK click, so callers
        /// should check it before reading the dates.
        /// </summary>
        public bool ClosedCorrectly;

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);

            // Releases mouse capture that the calendar keeps after a date click, so the next click
            // reaches other controls.
            if (Mouse.Captured is System.Windows.Controls.Primitives.CalendarItem)
            {
                Mouse.Capture(null);
            }
        }

        private void ButtonOkClick(object sender,RoutedEventArgs e)
        {
            
            if (!StartDate.SelectedDate.HasValue)
            {
                UiMessageBox.Show("Nie wybrano daty startowej");
                return ;
            }
            if (!EndDate.SelectedDate.HasValue)
            {
                UiMessageBox.Show("Nie wybrano daty końcowej");
                return ;
            }
            if (StartDate.SelectedDate > EndDate.SelectedDate)
            {
                UiMessageBox.Show("Data startowa nie może być większa od końcowej");
                return;
            }

            ClosedCorrectly = true;
            Close();
        }
    }
}
