// Stand-in for DevExpress Core.Native (commercial, not served): only the members this project uses.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Xpf.Core.Native
{
	public static class LayoutHelper
	{
		static DependencyObject Parent(DependencyObject d) =>
			d is Visual || d is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(d) ?? LogicalTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d);

		public static T FindParentObject<T>(DependencyObject child) where T : class
		{
			for (var d = child; d != null; d = Parent(d))
				if (d is T t) return t;
			return null;
		}

		public static T FindLayoutOrVisualParentObject<T>(DependencyObject child) where T : class => FindParentObject<T>(child);

		public static DependencyObject GetRoot(DependencyObject element)
		{
			var d = element;
			while (d != null && Parent(d) != null) d = Parent(d);
			return d;
		}

		public static IEnumerable<DependencyObject> GetRootPath(DependencyObject root, DependencyObject element)
		{
			var path = new List<DependencyObject>();
			for (var d = element; d != null; d = Parent(d)) {
				path.Insert(0, d);
				if (d == root) break;
			}
			return path;
		}
	}
}
