// Stand-in for DevExpress Docking (commercial, not served): only the members this project uses.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace DevExpress.Xpf.Docking
{
	public class BaseLayoutItem : ContentControl
	{
		public static readonly DependencyProperty CaptionProperty = Dp.Reg<BaseLayoutItem>("Caption", typeof(object));
		public static readonly DependencyProperty IsClosedProperty = Dp.Reg<BaseLayoutItem>("IsClosed", typeof(bool));

		public object Caption { get => GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
		public bool IsClosed { get => (bool)GetValue(IsClosedProperty); internal set => SetValue(IsClosedProperty, value); }
		public bool Closed { get => IsClosed; set => IsClosed = value; }
		public ImageSource CaptionImage { get; set; }
		public DataTemplate CaptionTemplate { get; set; }
		public bool AllowClose { get; set; } = true;
		public bool AllowDrag { get; set; } = true;
		public bool AllowFloat { get; set; } = true;
		public bool AllowDock { get; set; } = true;
		public bool AllowActivate { get; set; } = true;
		public bool AllowHide { get; set; } = true;
		public bool AllowContextMenu { get; set; } = true;
		public bool ShowBorder { get; set; } = true;
		public bool ShowCaption { get; set; } = true;
		public bool ShowControlBox { get; set; } = true;
		public bool ShowCloseButton { get; set; } = true;
		public double DesiredCaptionWidth { get; set; }
		public bool HasDesiredCaptionWidth => DesiredCaptionWidth > 0;
		public Size FloatSize { get; set; }
		public bool IsMaximized { get; internal set; }
		public bool IsActive { get; internal set; }
		public GridLength ItemWidth { get; set; } = new GridLength(1, GridUnitType.Star);
		public GridLength ItemHeight { get; set; } = new GridLength(1, GridUnitType.Star);
		public new LayoutGroup Parent { get; internal set; }
	}

	public class ContentItem : BaseLayoutItem { }

	public class LayoutPanel : ContentItem { }

	public class DocumentPanel : LayoutPanel
	{
		public bool IsPinned { get; set; }
	}

	[ContentProperty("Items")]
	public class LayoutGroup : BaseLayoutItem
	{
		public LayoutGroup()
		{
			Items.CollectionChanged += (s, e) => {
				if (e.OldItems != null) foreach (BaseLayoutItem i in e.OldItems) i.Parent = null;
				if (e.NewItems != null) foreach (BaseLayoutItem i in e.NewItems) i.Parent = this;
			};
		}

		public ObservableCollection<BaseLayoutItem> Items { get; } = new ObservableCollection<BaseLayoutItem>();
		public Orientation Orientation { get; set; }

		public bool Remove(BaseLayoutItem item) => Items.Remove(item);
		public void Add(BaseLayoutItem item) => Items.Add(item);
	}

	public class TabbedGroup : LayoutGroup { }

	public class DocumentGroup : TabbedGroup
	{
		public static readonly DependencyProperty ShowPinButtonProperty = Dp.Att<DocumentGroup>("ShowPinButton", typeof(bool));

		public ClosePageButtonShowMode ClosePageButtonShowMode { get; set; }
	}

	public class FloatGroup : LayoutGroup
	{
		public Point FloatLocation { get; set; }
	}

	public enum MDIMergeStyle { Always, Never, WhenChildActivated, WhenLoadedOrChildActivated }
	public enum ClosedPanelsBarVisibility { Default, Never, Auto, Manual }
	public enum ClosePageButtonShowMode { Default, InActiveTabPageHeader, InAllTabPageHeaders, InActiveTabPageAndTabControlHeader, InAllTabPagesAndTabControlHeader, InTabControlHeader, NoWhere }
}
