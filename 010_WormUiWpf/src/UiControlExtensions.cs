using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Worm.Ui.Core;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf
{
    /// <summary>UiControlCore and WpfProvider helpers as extension methods.</summary>
    public static class UiControlExtensions
    {
        public static UiHorizontalAlignment HAlignment(this HorizontalAlignment alignment) => UiControlCore.HAlignment(alignment);

        public static UiVerticalAlignment VAlignment(this VerticalAlignment alignment) => UiControlCore.VAlignment(alignment);

        public static PropertyInfo GetPropertyInfo<T>(this T element, string binding) where T : FrameworkElement =>
            UiControlCore.GetPropertyInfo(element, binding);

        public static T GetLogicalParent<T>(this DependencyObject child) where T : DependencyObject => WpfProvider.GetLogicalParent<T>(child);

        public static Result TryFilterHiddenWarning(this IEnumerable<FilterBase> filters, IDbObject dbObject) =>
            WpfProvider.TryFilterHiddenWarning(filters, dbObject);

        /// <summary>
        /// Splits a summary display format made by SetDisplayFormat, e.g. "Suma={0:n2}" gives
        /// ("Suma", "n2"); a format without "={0" is all prefix.
        /// </summary>
        public static Tuple<string, string> GetPrefixAndMask(this string displayFormat)
        {
            var format = displayFormat ?? "";
            var at = format.IndexOf("={0", StringComparison.Ordinal);
            if (at < 0)
                return Tuple.Create(format, "");
            var mask = format.Substring(at + 3).TrimEnd('}');
            return Tuple.Create(format.Substring(0, at), mask.StartsWith(":") ? mask.Substring(1) : mask);
        }

        /// <summary>The element's top-left corner in its visual parent.</summary>
        public static Point GetPosition(this FrameworkElement element) =>
            VisualTreeHelper.GetParent(element) is UIElement parent ? element.TranslatePoint(new Point(0, 0), parent) : new Point(0, 0);
    }
}
