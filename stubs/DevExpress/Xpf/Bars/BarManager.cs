// Stand-in for DevExpress Bars (commercial, not served): only the members this project uses.
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DevExpress.Xpf.Bars
{
	public class BarManager : Decorator
	{
		public static readonly DependencyProperty DXContextMenuProperty = Dp.Att<BarManager>("DXContextMenu", typeof(IPopupControl));

		public static bool CheckBarItemNames { get; set; } = true;

		public BarItemCollection Items { get; } = new BarItemCollection();
		public ObservableCollection<Bar> Bars { get; } = new ObservableCollection<Bar>();
		public GlyphSize ToolbarGlyphSize { get; set; }
		public Bar StatusBar { get; set; }
		/// <summary>
		/// Only stored; nothing here customizes bars, unlike DevExpress, where these allow it.
		/// </summary>
		public bool AllowCustomization { get; set; } = true;
		public bool AllowHotCustomization { get; set; } = true;
		public bool AllowQuickCustomization { get; set; } = true;

		protected void UnsubscribeKeyboardNavigationEvents() => Keyboard.RemovePreviewKeyDownHandler(this, OnNavigationKeyDown);

		void OnNavigationKeyDown(object sender, KeyEventArgs e) { }

		public static IPopupControl GetDXContextMenu(DependencyObject d) => (IPopupControl)d.GetValue(DXContextMenuProperty);
		public static void SetDXContextMenu(DependencyObject d, IPopupControl value) => d.SetValue(DXContextMenuProperty, value);
	}

	public class BarItemCollection : ObservableCollection<BarItem>
	{
		public BarItem this[string name] => this.FirstOrDefault(i => i.Name == name);
	}
}
