// Stand-in for DevExpress LayoutControl (commercial, not served): only the members this project uses.
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;

namespace DevExpress.Xpf.LayoutControl
{
	public enum LayoutGroupView { Group, GroupBox, Tabs }
	public enum GroupBoxButtonKind { None, Minimize, Maximize }

	/// <summary>
	/// With no measure or arrange code, this panel ignores Orientation and View. DevExpress's
	/// LayoutGroup arranges its children by them.
	/// </summary>
	public class LayoutGroup : Panel
	{
		public static readonly DependencyProperty HeaderProperty = Dp.Reg<LayoutGroup>("Header", typeof(object));
		public static readonly DependencyProperty OrientationProperty = Dp.Reg<LayoutGroup>("Orientation", typeof(Orientation));

		public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
		public Orientation Orientation { get => (Orientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
		public DataTemplate HeaderTemplate { get; set; }
		public Style GroupBoxStyle { get; set; }
		public LayoutGroupView View { get; set; }
	}

	public class LayoutControl : LayoutGroup
	{
		public static readonly DependencyProperty AllowVerticalSizingProperty = Dp.Att<LayoutControl>("AllowVerticalSizing", typeof(bool));

		public LayoutControl() { Controller = CreateController(); }

		public bool AllowNewItemsDuringCustomization { get; set; } = true;
		public bool AllowItemSizing { get; set; }
		public bool StretchContentHorizontally { get; set; }
		public bool StretchContentVertically { get; set; }
		public Thickness Padding { get; set; }
		public bool IsCustomization { get; set; }
		public ScrollBars ScrollBars { get; set; }
		public PanelControllerBase Controller { get; }

		protected virtual PanelControllerBase CreateController() => new LayoutControlController(this);

		public static void SetAllowVerticalSizing(UIElement element, bool value) => element.SetValue(AllowVerticalSizingProperty, value);
	}

	public class PanelControllerBase
	{
		public PanelControllerBase(Panel control) { Control = control; }
		public Panel Control { get; }
	}

	public class LayoutControlController : PanelControllerBase
	{
		LayoutControlCustomizationController _customizationController;
		public LayoutControlController(LayoutControl control) : base(control) { }
		public LayoutControlCustomizationController CustomizationController => _customizationController ?? (_customizationController = CreateCustomizationController());
		protected virtual LayoutControlCustomizationController CreateCustomizationController() => new LayoutControlCustomizationController(this);
	}

	public class LayoutControlCustomizationController
	{
		public LayoutControlCustomizationController(LayoutControlController controller) { Controller = controller; }
		public LayoutControlController Controller { get; }
		public FrameworkElement SelectedElement { get; private set; }

		/// <summary>
		/// Keeps only the last element and ignores clearExistingSelection. DevExpress's
		/// customization controller keeps a set of selected elements.
		/// </summary>
		protected virtual void ProcessSelection(FrameworkElement element, bool clearExistingSelection) => SelectedElement = element;
	}

	public class GroupBox : HeaderedContentControl { }

	public class GroupBoxButton : ContentControl
	{
		public GroupBoxButtonKind Kind { get; set; }
	}

	public class ElementSizer : Control { }
}
