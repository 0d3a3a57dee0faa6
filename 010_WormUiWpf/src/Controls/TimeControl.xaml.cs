/*
 * Lets a user enter a time of day as separate hour, minute and second text fields and reads them
 * back as integers or as a TimeSpan. Each field has a validation handler that checks only its own
 * range, paints the field red with a tooltip and pulls focus back to it when the value is out of
 * range, or restores the normal look otherwise. All three handlers write the shared IsValid flag,
 * so its value reflects the last check that ran.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Validation;

namespace Worm.Ui.Wpf.Controls
{
    /// <summary>
    /// Interaction logic for TimeControl.xaml
    /// </summary>
    public partial class TimeControl : UserControl
    {
        /// <summary>
        /// Shared by all three fields. It is true only when all three fields hold values in range.
        /// </summary>
        public bool IsValid;

        public TimeControl()
        {
            this.InitializeComponent();
        }


        /// <summary>
        /// Reads the field text as an integer; empty or non-numeric text reads as 0, so such text
        /// passes the range checks as a zero hour.
        /// </summary>
        public Int32 Hours
        {
            get
            {
                Int32 Result;
                if (Int32.TryParse(this.hours.Text, out Result))
                {
                    return Result;
                }
                return 0;
            }
            set
            {
                this.hours.Text = value.ToString();
            }
        }
        public Int32 Minutes
        {
            get
            {
                Int32 Result;
                if (Int32.TryParse(this.minutes.Text, out Result))
                {
                    return Result;
                }
                return 0;
            }
            set
            {
                this.minutes.Text = value.ToString();
            }
        }
        public Int32 Seconds
        {
            get
            {
                Int32 Result;
                if (Int32.TryParse(this.seconds.Text, out Result))
                {
                    return Result;
                }
                return 0;
            }
            set
            {
                this.seconds.Text = value.ToString();
            }
        }
        /// <summary>
        /// Combines the three fields with zero days; the getter does no range check, so hours 25,
        /// minutes 0, seconds 0 yields 1.01:00:00 rather than failing.
        /// </summary>
        public TimeSpan Time
        {
            get
            {
                return new TimeSpan(0, this.Hours, this.Minutes, this.Seconds);
            }
            set
            {
                // Copies only the hour, minute and second components, so days are dropped:
                // 1.02:03:04 fills the fields with 2, 3 and 4, and a negative span such as
                // -00:00:05 puts -5 in the seconds field.
                this.Hours = value.Hours;
                this.Minutes = value.Minutes;
                this.Seconds = value.Seconds;
            }
        }
        private void HoursValidate(object sender, ValidationEventArgs e)
        {
            
            // Hours must fall in 0 to 23; any other value marks the field invalid.
            if (this.Hours > 23 || this.Hours < 0)
            {
                this.hours.Background = Brushes.Red;
                this.hours.Foreground = Brushes.White;
                this.hours.ToolTip = "Godzina powinna być zapisana w przedziale od 0 do 23";
                // Queues the focus call on the dispatcher at Input priority so it runs after the
                // current validation event has finished, rather than inside it.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Input, new ThreadStart(() =>
                {
                    this.hours.Focus();
                }));
                IsValid = false;
            }
            else
            {
                // Sets a fully transparent background and opaque black text to undo the red error
                // styling.
                this.hours.Background = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
                this.hours.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
                this.hours.ToolTip = null;
                // Rechecks all three fields, so fixing this field does not mark the control valid
                // while another field is still out of range.
                IsValid = AllFieldsInRange();
            }

        }
        private void MinutesValidate(object sender, ValidationEventArgs e)
        { 
            // Same pattern as the hours check, with minutes limited to 0 to 59.
            if (this.Minutes > 59 || this.Minutes < 0)
            {
                this.minutes.Background = Brushes.Red;
                this.minutes.Foreground = Brushes.White;
                this.minutes.ToolTip = "Minuta powinna być zapisana w przedziale od 0 do 59";
                this.Dispatcher.BeginInvoke(DispatcherPriority.Input, new ThreadStart(() =>
                {
                    this.minutes.Focus();
                }));
                IsValid = false;
            }
            else
            {
                this.minutes.Background = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
                this.minutes.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
                this.minutes.ToolTip = null;
                IsValid = AllFieldsInRange();
            }
        }
        private void SecondsValidate(object sender, ValidationEventArgs e)
        {
            // Same pattern again, with seconds limited to 0 to 59.
            if (this.Seconds > 59 || this.Seconds < 0)
            {
                this.seconds.Background = Brushes.Red;
                this.seconds.Foreground = Brushes.White;
                this.seconds.ToolTip = "Sekunda powinna być zapisana w przedziale od 0 do 59";
                this.Dispatcher.BeginInvoke(DispatcherPriority.Input, new ThreadStart(() =>
                {
                    this.seconds.Focus();
                }));
                IsValid = false;
            }
            else
            {
                this.seconds.Background = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
                this.seconds.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
                this.seconds.ToolTip = null;
                IsValid = AllFieldsInRange();
            }
        }
        /// <summary>
        /// Reads each field through its property, so unparsable text counts as 0 here too.
        /// </summary>
        private bool AllFieldsInRange()
        {
            return this.Hours >= 0 && this.Hours <= 23
                && this.Minutes >= 0 && this.Minutes <= 59
                && this.Seconds >= 0 && this.Seconds <= 59;
        }
    }
}
