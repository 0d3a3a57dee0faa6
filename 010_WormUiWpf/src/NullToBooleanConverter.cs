using System;
using System.Globalization;
using System.Windows.Data;

namespace Worm.Ui.Wpf
{
    /// <summary>True when the value is set (enables an item only while its target exists).</summary>
    public class NullToBooleanConverter : IValueConverter
    {
        public static readonly NullToBooleanConverter Instance = new NullToBooleanConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }
}
