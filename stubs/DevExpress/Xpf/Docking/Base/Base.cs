// Stand-in for DevExpress Docking.Base (commercial, not served): only the members this project uses.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Layout.Core;

namespace DevExpress.Xpf.Docking.Base
{
	public delegate void DockItemActivatedEventHandler(object sender, DockItemActivatedEventArgs e);
	public delegate void DockItemActivatingEventHandler(object sender, ItemCancelEventArgs e);
	public delegate void DockItemCancelEventHandler(object sender, ItemCancelEventArgs e);
	public delegate void DockItemClosedEventHandler(object sender, DockItemClosedEventArgs e);
	public delegate void DockItemDockingEventHandler(object sender, DockItemDockingEventArgs e);
	public delegate void LayoutItemActivatedEventHandler(object sender, LayoutItemActivatedEventArgs e);
	public delegate void ShowingDockHintsEventHandler(object sender, ShowingDockHintsEventArgs e);
	public delegate void ShowingMenuEventHandler(object sender, ShowingMenuEventArgs e);

	public class ItemEventArgs : EventArgs
	{
		public ItemEventArgs(BaseLayoutItem item) { Item = item; }
		public BaseLayoutItem Item { get; }
	}

	public class ItemCancelEventArgs : ItemEventArgs
	{
		public ItemCancelEventArgs(BaseLayoutItem item) : base(item) { }
		public bool Cancel { get; set; }
	}

	public class DockItemActivatedEventArgs : ItemEventArgs
	{
		public DockItemActivatedEventArgs(BaseLayoutItem item, BaseLayoutItem oldItem) : base(item) { OldItem = oldItem; }
		public BaseLayoutItem OldItem { get; }
	}

	public class LayoutItemActivatedEventArgs : DockItemActivatedEventArgs
	{
		public LayoutItemActivatedEventArgs(BaseLayoutItem item, BaseLayoutItem oldItem) : base(item, oldItem) { }
	}

	public class DockItemClosedEventArgs : ItemEventArgs
	{
		public DockItemClosedEventArgs(BaseLayoutItem item, BaseLayoutItem[] affectedItems) : base(item) { AffectedItems = affectedItems; }
		public BaseLayoutItem[] AffectedItems { get; }
	}

	public class DockItemDockingEventArgs : ItemCancelEventArgs
	{
		public DockItemDockingEventArgs(BaseLayoutItem item, BaseLayoutItem dockTarget, DockType dockType) : base(item) { DockTarget = dockTarget; DockType = dockType; }
		public BaseLayoutItem DockTarget { get; }
		public DockType DockType { get; }
	}

	public class ShowingDockHintsEventArgs : EventArgs
	{
		public ShowingDockHintsEventArgs(BaseLayoutItem draggingSource, BaseLayoutItem draggingTarget) { DraggingSource = draggingSource; DraggingTarget = draggingTarget; }
		public BaseLayoutItem DraggingSource { get; }
		public BaseLayoutItem DraggingTarget { get; }
		internal HashSet<DockGuide> HiddenGuides { get; } = new HashSet<DockGuide>();

		/// <summary>
		/// Guides are only recorded here and no dock hint is drawn, while DevExpress hides the
		/// guide in the hint it shows.
		/// </summary>
		public void Hide(DockGuide guide) => HiddenGuides.Add(guide);
		public void HideAll() { foreach (DockGuide g in Enum.GetValues(typeof(DockGuide))) HiddenGuides.Add(g); }
	}

	public class ShowingMenuEventArgs : CancelEventArgs
	{
		public ShowingMenuEventArgs(object targetElement) { TargetElement = targetElement; }
		public object TargetElement { get; }
		public ObservableCollection<IBarManagerControllerAction> ActionList { get; } = new ObservableCollection<IBarManagerControllerAction>();
	}
}
