using System;
using System.Globalization;
using System.Windows.Data;

namespace Worm.Ui.Wpf
{
    /// <summary>Negates a bool both ways (IsReadOnly to IsEnabled).</summary>
    public class InverseBooleanConverter : IValueConverter
    {
        public static readonly InverseBooleanConverter Instance = new InverseBooleanConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }
}
