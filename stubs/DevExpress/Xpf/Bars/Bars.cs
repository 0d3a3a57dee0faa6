// Stand-in for DevExpress Bars (commercial, not served): only the members this project uses.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Bars
{
	public enum BarItemAlignment { Default, Near, Far }
	public enum BarContainerType { None, Top, Bottom, Left, Right, Floating }
	public enum BarItemDisplayMode { Default, Content, ContentAndGlyph, Both = ContentAndGlyph }
	public enum GlyphSize { Default, Small, Medium, Large, Custom }

	public interface IBarManagerControllerAction { }

	public enum ContextMenuOpenReason { Mouse, Keyboard }

	public static class ContextMenuManager
	{
		/// <summary>
		/// This stub never displays a menu: it only raises the attached menu's Opening event and
		/// returns true unless a handler cancels it, or false when the element has no menu.
		/// DevExpress shows the popup.
		/// </summary>
		public static bool ShowElementContextMenu(object element, ContextMenuOpenReason reason)
		{
			if (!(element is DependencyObject d) || !(BarManager.GetDXContextMenu(d) is IPopupControl menu)) return false;
			var e = new CancelEventArgs();
			if (menu is PopupMenu pm) pm.RaiseOpening(e);
			else if (menu is PopupMenuInfo pmi) pmi.RaiseOpening(e);
			return !e.Cancel;
		}
	}

	public interface IPopupControl { }
	public interface IPopupOwner { void ShowPopup(); }

	public interface ILinksHolder
	{
		BarItemLinkCollection ItemLinks { get; }
		BarItemLinkCollection Links { get; }
	}

	public class RemoveBarItemAction : IBarManagerControllerAction
	{
		public string ItemName { get; set; }
	}

	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

	public class ItemClickEventArgs : RoutedEventArgs
	{
		public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
		public BarItem Item { get; }
		public BarItemLink Link { get; }
	}

	public class BarManagerCategory : DependencyObject
	{
		public string Name { get; set; }
	}

	public class BarButtonItem : BarItem { }
	public class BarItemSeparator : BarItem { }

	public class BarStaticItem : BarItem
	{
		public bool ShowBorder { get; set; } = true;
	}

	public class BarCheckItem : BarButtonItem
	{
		public static readonly DependencyProperty IsCheckedProperty = Dp.Reg<BarCheckItem>("IsChecked", typeof(bool?), (d, e) => ((BarCheckItem)d).CheckedChanged?.Invoke(d, new ItemClickEventArgs((BarItem)d, null)));
		public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
		public event ItemClickEventHandler CheckedChanged;
	}

	[ContentProperty("ItemLinks")]
	public class BarSubItem : BarButtonItem, ILinksHolder
	{
		public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
		BarItemLinkCollection ILinksHolder.Links => ItemLinks;
		public ObservableCollection<IBarManagerControllerAction> Items { get; } = new ObservableCollection<IBarManagerControllerAction>();
		/// <summary>
		/// Nothing in this stub raises Popup, whereas DevExpress raises it when the submenu opens.
		/// </summary>
		public event EventHandler Popup;
	}

	public class BarSplitButtonItem : BarButtonItem
	{
		public IPopupControl PopupControl { get; set; }
	}

	public class BarEditItem : BarItem
	{
		public static readonly DependencyProperty EditValueProperty = Dp.Reg<BarEditItem>("EditValue", typeof(object), (d, e) => ((BarEditItem)d).EditValueChanged?.Invoke(d, new EditValueChangedEventArgs(e.OldValue, e.NewValue)));
		public static readonly DependencyProperty EditSettingsProperty = Dp.Reg<BarEditItem>("EditSettings", typeof(BaseEditSettings));

		public object EditValue { get => GetValue(EditValueProperty); set => SetValue(EditValueProperty, value); }
		public BaseEditSettings EditSettings { get => (BaseEditSettings)GetValue(EditSettingsProperty); set => SetValue(EditSettingsProperty, value); }
		public double EditWidth { get; set; } = double.NaN;
		public Style EditStyle { get; set; }
		public bool IsReadOnly { get; set; }

		public event EditValueChangedEventHandler EditValueChanged;
	}

	public class PopupControlContainerInfo : DependencyObject, IPopupControl
	{
		public object Content { get; set; }
	}

	public class BarItemLinkBase : FrameworkContentElement, IBarManagerControllerAction
	{
		public string BarItemName { get; set; }
		public BarItem Item { get; internal set; }
		public FrameworkElement LinkControl { get; internal set; }
	}
	public class BarItemLinkSeparator : BarItemLinkBase { }

	public class BarItemLink : BarItemLinkBase
	{
		public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register("IsVisible", typeof(bool), typeof(BarItemLink), new PropertyMetadata(true));
		public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
		public BarItemAlignment Alignment { get; set; }
		public BarItemDisplayMode BarItemDisplayMode { get; set; }
	}

	public class BarButtonItemLink : BarItemLink { }
	public class BarCheckItemLink : BarItemLink { }
	public class BarStaticItemLink : BarItemLink { }
	public class BarEditItemLink : BarItemLink { }

	public class BarSubItemLink : BarItemLink
	{
		public BarItemLinkCollection ItemLinks => (Item as BarSubItem)?.ItemLinks;
	}

	public class BarItemLinkCollection : ObservableCollection<BarItemLinkBase>
	{
		/// <summary>
		/// This stub always creates a plain BarItemLink, whatever the item's type. DevExpress
		/// creates the link class that matches the item, such as a BarCheckItemLink for a
		/// BarCheckItem.
		/// </summary>
		public BarItemLink Add(BarItem item)
		{
			var link = new BarItemLink { Item = item, BarItemName = item.Name };
			item.Links.Add(link);
			Add(link);
			return link;
		}
	}

	public class BarDockInfo : DependencyObject
	{
		public BarDockInfo() { }
		public BarDockInfo(Bar bar) { Bar = bar; }
		public Bar Bar { get; }
		public BarContainerType ContainerType { get; set; }
		public int Row { get; set; }
		public int Column { get; set; }
	}

	[ContentProperty("ItemLinks")]
	public class BarItemLinkHolderBase : FrameworkContentElement, ILinksHolder
	{
		public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(BarItemLinkHolderBase), new PropertyMetadata(true));
		public bool Visible { get => (bool)GetValue(VisibleProperty); set => SetValue(VisibleProperty, value); }
		public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
		BarItemLinkCollection ILinksHolder.Links => ItemLinks;
	}

	public class Bar : BarItemLinkHolderBase
	{
		public string Caption { get; set; }
		public bool IsMainMenu { get; set; }
		public bool IsStatusBar { get; set; }
		public bool IsMultiLine { get; set; }
		public bool ShowDragWidget { get; set; } = true;
		public DevExpress.Utils.DefaultBoolean UseWholeRow { get; set; }
		public DevExpress.Utils.DefaultBoolean AllowQuickCustomization { get; set; }
		public BarDockInfo DockInfo { get; set; } = new BarDockInfo();
	}

	[ContentProperty("Items")]
	public class ToolBarControl : Control
	{
		public ObservableCollection<IBarManagerControllerAction> Items { get; } = new ObservableCollection<IBarManagerControllerAction>();
		public bool AllowCustomizationMenu { get; set; } = true;
		public bool AllowQuickCustomization { get; set; } = true;
		public bool ShowDragWidget { get; set; } = true;
	}

	public class PopupMenu : BarItemLinkHolderBase, IPopupControl
	{
		public ObservableCollection<IBarManagerControllerAction> Items { get; } = new ObservableCollection<IBarManagerControllerAction>();
		public event CancelEventHandler Opening;

		internal void RaiseOpening(CancelEventArgs e) => Opening?.Invoke(this, e);
	}

	[ContentProperty("Menu")]
	public class PopupMenuInfo : FrameworkContentElement, IPopupControl
	{
		public PopupMenu Menu { get; set; } = new PopupMenu();
		public BarItemLinkCollection ItemLinks => Menu.ItemLinks;
		public event CancelEventHandler Opening;

		internal void RaiseOpening(CancelEventArgs e) => Opening?.Invoke(this, e);
	}
}
