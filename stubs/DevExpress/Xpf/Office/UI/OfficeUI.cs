// Stand-in for DevExpress Office.UI (commercial, not served): only the members this project uses.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Office.UI
{
	public class BarSplitButtonColorEditItem : BarSplitButtonItem
	{
		public static readonly DependencyProperty EditValueProperty = Dp.Reg<BarSplitButtonColorEditItem>("EditValue", typeof(object));
		public object EditValue { get => GetValue(EditValueProperty); set => SetValue(EditValueProperty, value); }
	}

	public class BarSplitButtonColorEditItemLink : BarItemLink { }

	public class FontComboBoxEditSettings : ComboBoxEditSettings
	{
		public FontComboBoxEditSettings() { ItemsSource = Fonts.SystemFontFamilies; }
	}

	public class CharactersBackgroundColorPaletteCollection : PaletteCollection
	{
		public CharactersBackgroundColorPaletteCollection()
		{
			Add(new ColorPalette("Highlight", new[] { Colors.Yellow, Colors.Lime, Colors.Cyan, Colors.Magenta, Colors.Blue, Colors.Red, Colors.Navy, Colors.Teal, Colors.Green, Colors.Purple, Colors.Maroon, Colors.Olive, Colors.Gray, Colors.Silver, Colors.Black }));
		}
	}
}
