// Stand-in for DevExpress Docking (commercial, not served): only the members this project uses.
using System.Linq;
using DevExpress.Xpf.Layout.Core;

namespace DevExpress.Xpf.Docking
{
	public class DockSituation
	{
		DockSituation(DockType type, BaseLayoutItem target) { Type = type; DockTarget = target; }
		public DockType Type { get; }
		public BaseLayoutItem DockTarget { get; }

		public static DockSituation GetDockSituation(BaseLayoutItem item)
		{
			var parent = item.Parent;
			if (parent == null) return null;
			var index = parent.Items.IndexOf(item);
			var vertical = parent.Orientation == System.Windows.Controls.Orientation.Vertical;
			var type = parent.Items.Count == 1 ? DockType.Fill : index == 0 ? (vertical ? DockType.Top : DockType.Left) : (vertical ? DockType.Bottom : DockType.Right);
			return new DockSituation(type, parent);
		}
	}

	public static class LayoutItemsHelper
	{
		public static DockLayoutManager GetDockLayoutManager(System.Windows.DependencyObject item) => Core.Native.LayoutHelper.FindParentObject<DockLayoutManager>(item);

		public static BaseLayoutItem[] GetItems(LayoutGroup group) => group.Items.SelectMany(i => i is LayoutGroup g ? GetItems(g) : new[] { i }).ToArray();
	}

	public static class RestoreLayoutOptions
	{
		public static readonly System.Windows.DependencyProperty RemoveOldPanelsProperty = Dp.Att<DockLayoutManager>("RemoveOldPanels", typeof(bool));
		public static void SetRemoveOldPanels(System.Windows.DependencyObject d, bool value) => d.SetValue(RemoveOldPanelsProperty, value);
	}

	public class DockController
	{
		readonly DockLayoutManager _manager;

		public DockController(DockLayoutManager manager) { _manager = manager; }

		void Detach(BaseLayoutItem item)
		{
			item.Parent?.Items.Remove(item);
			_manager.ClosedPanels.Remove(item);
			if (item is FloatGroup fg) _manager.FloatGroups.Remove(fg);
		}

		public bool Dock(BaseLayoutItem item) => Dock(item, _manager.LayoutRoot, DockType.Fill);

		public bool Dock(BaseLayoutItem item, BaseLayoutItem target, DockType type)
		{
			var group = target as LayoutGroup ?? target.Parent ?? _manager.LayoutRoot;
			Detach(item);
			item.IsClosed = false;
			if (type == DockType.Left || type == DockType.Top) group.Items.Insert(0, item);
			else group.Items.Add(item);
			return true;
		}

		public bool Close(BaseLayoutItem item)
		{
			if (!_manager.RaiseClosing(item)) return false;
			Detach(item);
			item.IsClosed = true;
			_manager.ClosedPanels.Add(item);
			_manager.RaiseClosed(item);
			return true;
		}

		/// <summary>
		/// This stub docks a closed item into LayoutRoot as Fill, appending it to the end of the
		/// root. DevExpress puts the panel back where it was before it closed.
		/// </summary>
		public bool Restore(BaseLayoutItem item) => item.IsClosed && Dock(item);

		/// <summary>
		/// The side argument is ignored, and the item is closed rather than moved into an auto-hide
		/// group on that side as in DevExpress.
		/// </summary>
		public bool Hide(BaseLayoutItem item, System.Windows.Controls.Dock dock) => Close(item);

		public bool Activate(BaseLayoutItem item)
		{
			_manager.Activate(item);
			return true;
		}

		public bool Insert(LayoutGroup group, BaseLayoutItem item, int index)
		{
			Detach(item);
			group.Items.Insert(System.Math.Max(0, System.Math.Min(index, group.Items.Count)), item);
			return true;
		}

		public bool RemoveItem(BaseLayoutItem item)
		{
			Detach(item);
			return true;
		}

		public bool RemovePanel(LayoutPanel panel) => RemoveItem(panel);

		public FloatGroup Float(BaseLayoutItem item)
		{
			Detach(item);
			var group = new FloatGroup();
			group.Items.Add(item);
			_manager.FloatGroups.Add(group);
			return group;
		}
	}
}
