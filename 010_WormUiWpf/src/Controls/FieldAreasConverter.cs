/*
 * Converts a FieldAllowedAreas flags value to a list of its flags and back. ProvideValue returns
 * the converter itself, so XAML can use it directly as a markup extension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;
using DevExpress.Xpf.PivotGrid;

namespace Worm.Ui.Wpf.Controls
{
    public class FieldAreasConverter : MarkupExtension, System.Windows.Data.IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this; 
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Lists each enum member whose bits are all set in value, so DataArea|RowArea yields
            // DataArea and RowArea. A null value gives null.
            if (value != null)
                    return Enum.GetValues(typeof(FieldAllowedAreas)).Cast<FieldAllowedAreas>()
                        .Where(c => ((FieldAllowedAreas)value).HasFlag(c)).Cast<object>().ToList();
            return null;
        }
       
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            return Aggregate(value);
        }

        internal static FieldAllowedAreas Aggregate(object value)
        {
            // Any value that is not a non-empty List<object> gives the default value 0; otherwise
            // the items are ORed into one flags value.
            var list = value as List<object>;
            return list != null && list.Any() ? list.Cast<FieldAllowedAreas>().Aggregate((x, y) => x | y) : default(FieldAllowedAreas);
        }
    }
}
