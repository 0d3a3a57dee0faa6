// Stand-in for DevExpress NavBar (commercial, not served): only the members this project uses.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Core.Native;

namespace DevExpress.Xpf.NavBar
{
	public class NavBarControl : Control
	{
		public ObservableCollection<NavBarGroup> Groups { get; } = new ObservableCollection<NavBarGroup>();
		public NavBarGroup ActiveGroup { get; set; }
		public NavBarViewBase View { get; set; }
	}

	public class NavBarGroup : FrameworkContentElement
	{
		public NavBarGroup()
		{
			Items.CollectionChanged += (s, e) => {
				if (e.OldItems != null) foreach (NavBarItem i in e.OldItems) if (i.Group == this) i.Group = null;
				if (e.NewItems != null) foreach (NavBarItem i in e.NewItems) i.Group = this;
			};
		}

		public object Header { get; set; }
		public ImageSource ImageSource { get; set; }
		public bool IsExpanded { get; set; }
		public bool IsVisible { get; set; } = true;
		public ObservableCollection<NavBarItem> Items { get; } = new ObservableCollection<NavBarItem>();
	}

	public class NavBarItem : FrameworkContentElement
	{
		public object Content { get; set; }
		public ImageSource ImageSource { get; set; }
		public bool IsVisible { get; set; } = true;
		public NavBarGroup Group { get; internal set; }
	}

	public class NavBarViewBase : Control
	{
		public NavBarItem GetNavBarItem(RoutedEventArgs e) => LayoutHelper.FindParentObject<FrameworkElement>(e.OriginalSource as DependencyObject)?.DataContext as NavBarItem;
	}

	public class NavigationPaneView : NavBarViewBase
	{
		public bool IsExpanded { get; set; } = true;
		/// <summary>
		/// ItemSelecting is declared but never raised in this stub, so a handler's Cancel has no
		/// effect; DevExpress raises it before the pane changes its selected item.
		/// </summary>
		public event NavBarItemSelectingEventHandler ItemSelecting;
	}

	public delegate void NavBarItemSelectingEventHandler(object sender, NavBarItemSelectingEventArgs e);

	public class NavBarItemSelectingEventArgs : RoutedEventArgs
	{
		public NavBarItemSelectingEventArgs(NavBarItem newItem) { NewItem = newItem; }
		public NavBarItem NewItem { get; }
		public bool Cancel { get; set; }
	}
}
