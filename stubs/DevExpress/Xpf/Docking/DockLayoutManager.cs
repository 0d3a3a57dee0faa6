// Stand-in for DevExpress Docking (commercial, not served): only the members this project uses.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Xpf.Docking.Base;

namespace DevExpress.Xpf.Docking
{
	[ContentProperty("LayoutRoot")]
	public class DockLayoutManager : Control
	{
		public DockLayoutManager() { DockController = new DockController(this); MDIController = new MDIController(); }

		public LayoutGroup LayoutRoot { get; set; } = new LayoutGroup();
		public ObservableCollection<FloatGroup> FloatGroups { get; } = new ObservableCollection<FloatGroup>();
		public ObservableCollection<BaseLayoutItem> ClosedPanels { get; } = new ObservableCollection<BaseLayoutItem>();
		public DockController DockController { get; }
		public FloatingMode FloatingMode { get; set; }
		public MDIMergeStyle MDIMergeStyle { get; set; }
		public ClosedPanelsBarVisibility ClosedPanelsBarVisibility { get; set; }
		public MDIController MDIController { get; }
		BaseLayoutItem ActiveDockItem { get; set; }

		public event DockItemActivatedEventHandler DockItemActivated;
		public event DockItemActivatingEventHandler DockItemActivating;
		public event DockItemClosedEventHandler DockItemClosed;
		public event DockItemCancelEventHandler DockItemClosing;
		/// <summary>
		/// This event and the three after it are never raised in this stub. DevExpress raises them
		/// during docking, layout item activation, drag hints and context menus.
		/// </summary>
		public event DockItemDockingEventHandler DockItemEndDocking;
		public event LayoutItemActivatedEventHandler LayoutItemActivated;
		public event ShowingDockHintsEventHandler ShowingDockHints;
		public event ShowingMenuEventHandler ShowingMenu;

		static IEnumerable<BaseLayoutItem> Walk(BaseLayoutItem item)
		{
			yield return item;
			if (item is LayoutGroup g)
				foreach (var c in g.Items.ToList().SelectMany(Walk)) yield return c;
		}

		public BaseLayoutItem[] GetItems() => Walk(LayoutRoot).Concat(FloatGroups.SelectMany(Walk)).Concat(ClosedPanels).ToArray();

		public BaseLayoutItem GetItem(string name) => GetItems().FirstOrDefault(i => i.Name == name);

		public void Activate(BaseLayoutItem item)
		{
			var e = new ItemCancelEventArgs(item);
			DockItemActivating?.Invoke(this, e);
			if (e.Cancel) return;
			var old = ActiveDockItem;
			ActiveDockItem = item;
			if (old != null) old.IsActive = false;
			item.IsActive = true;
			DockItemActivated?.Invoke(this, new DockItemActivatedEventArgs(item, old));
		}

		public void BringToFront(BaseLayoutItem item) => Activate(item);

		internal bool RaiseClosing(BaseLayoutItem item)
		{
			var e = new ItemCancelEventArgs(item);
			DockItemClosing?.Invoke(this, e);
			return !e.Cancel;
		}

		internal void RaiseClosed(BaseLayoutItem item) => DockItemClosed?.Invoke(this, new DockItemClosedEventArgs(item, Walk(item).ToArray()));
	}

	public enum FloatingMode { Window, Desktop }

	public class MDIController
	{
		public BaseLayoutItem MaximizedItem { get; private set; }
		public bool Maximize(BaseLayoutItem item)
		{
			if (MaximizedItem != null) MaximizedItem.IsMaximized = false;
			MaximizedItem = item;
			item.IsMaximized = true;
			return true;
		}
	}
}
