/*
 * Lets the visual-tree searches be called on any DependencyObject as instance methods; each method
 * only passes its arguments on to the WpfProvider method with the same name and type argument.
 */
using System.Collections.Generic;
using System.Windows;

namespace Worm.Ui.Wpf
{
    /// <summary>The visual-tree searches of WpfProvider as extension methods.</summary>
    public static class VisualTreeExtensions
    {
        public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject => WpfProvider.FindVisualParent<T>(child);

        public static T FindVisualChildByName<T>(this DependencyObject parent, string name) where T : DependencyObject =>
            WpfProvider.FindVisualChildByName<T>(parent, name);

        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent) where T : DependencyObject =>
            WpfProvider.FindVisualChildren<T>(parent);
    }
}
