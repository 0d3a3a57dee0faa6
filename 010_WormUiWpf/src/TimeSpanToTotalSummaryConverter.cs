using System;
using System.Globalization;
using System.Windows.Data;
using DevExpress.Xpf.Grid;

namespace Worm.Ui.Wpf
{
    /// <summary>
    /// Shows a TimeSpan total as hours and minutes over the whole span (e.g. 30:15 for a day and
    /// six hours), after the summary item's display text; the parameter is the summary item.
    /// </summary>
    public class TimeSpanToTotalSummaryConverter : IValueConverter
    {
        public static readonly TimeSpanToTotalSummaryConverter Instance = new TimeSpanToTotalSummaryConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var span = value is TimeSpan ts ? ts : value is long ticks ? TimeSpan.FromTicks(ticks) : (TimeSpan?)null;
            if (span == null)
                return value?.ToString();
            var text = $"{(int)span.Value.TotalHours}:{Math.Abs(span.Value.Minutes):00}";
            var format = (parameter as GridSummaryItem)?.DisplayFormat;
            if (string.IsNullOrEmpty(format) || !format.Contains("{0"))
                return text;
            return string.Format(culture, format.Substring(0, format.IndexOf("{0", StringComparison.Ordinal)) + "{0}", text);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }
}
