/*
 * Format strings for showing time spans; in DayHourMinuteUnit the backslashes mark d, h and m as
 * literal unit letters.
 */
namespace Worm.Ui.Wpf
{
    internal class TimeSpanFormat : Format
    {
        internal const string HourMinute = "hh:mm";
        internal const string HourMinuteSecond = "hh:mm:ss";
        internal const string DayHourMinuteUnit = @"dd\d hh\h mm\m";
        internal const string DayHour = @"dd.hh";
        internal const string DayHourMinute = @"dd.hh:mm";
        internal const string MinuteSecond = @"mm:ss";
        internal const string Minute = @"mm";
    }
}
