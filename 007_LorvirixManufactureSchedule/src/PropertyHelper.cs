/*
 * Attached property that lets XAML set a nullable Margin on an element. The change callback copies
 * each non-null value to the control's real Margin, and resetting it to null leaves the last
 * applied margin in place.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lorvirix.Manufacture.Schedule
{
    internal static class PropertyHelper
    {
        public static readonly DependencyProperty MarginProperty
            = DependencyProperty.RegisterAttached(
                "Margin",
                typeof(Thickness?),
                typeof(PropertyHelper),
                new PropertyMetadata(null, OnChanged)
            );

        public static Thickness? GetMargin(DependencyObject obj)
        {
            return (Thickness?)obj.GetValue(MarginProperty);
        }

        public static void SetMargin(DependencyObject obj, Thickness? value)
        {
            obj.SetValue(MarginProperty, value);
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The target must be a Control, because the value is written to Control.Margin.
            if (d != null && e.NewValue != null)
            {
                ((Control)d).Margin = (Thickness)e.NewValue;
            }
        }
    }
}
