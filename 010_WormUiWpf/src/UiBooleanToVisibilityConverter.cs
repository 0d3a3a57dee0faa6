/*
 * Turns a boolean, or a Feature's value, into Visible or Collapsed. A converter parameter of
 * "true" inverts the result. A Visibility input goes the other way and yields a boolean.
 * ConvertBack maps a boolean to Visibility and returns null for anything else.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;
using Worm.Features;

namespace Worm.Ui.Wpf
{
    public class UiBooleanToVisibilityConverter : IValueConverter
    {
        internal static readonly UiBooleanToVisibilityConverter Instance = new UiBooleanToVisibilityConverter();
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Visibility)
                return (Visibility)value == Visibility.Visible;

            // A null parameter means no inversion; a string other than true or false makes
            // Boolean.Parse throw. Example: value true with parameter "true" gives true ^ true =
            // false, which is Collapsed.
            var invert = Boolean.Parse((string)(parameter??"false"));
            return GetValue(value) ^ invert ? Visibility.Visible : Visibility.Collapsed;
        }

        private static Boolean GetValue(object value)
        {
            if (value is Boolean)
                return (Boolean)value;
            
            var setting = value as Feature;
            // Values that are neither booleans nor Features count as false, as does a Feature
            // whose Value is null.
            if (setting == null)
                return false;
            return (Boolean)(setting.Value ?? false);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Boolean)
                return (Boolean) value ? Visibility.Visible : Visibility.Collapsed;
            return null;
        }

    }
}
