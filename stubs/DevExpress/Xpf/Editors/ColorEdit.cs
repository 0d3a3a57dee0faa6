// Stand-in for DevExpress Editors colour editing (commercial, not served): only the members this project uses.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Xpf.Editors
{
	public enum ChipSize { Default, Small, Medium, Large }

	public class ColorPalette
	{
		public ColorPalette(string name, IEnumerable<Color> colors) { Name = name; Colors = new List<Color>(colors); }
		public string Name { get; }
		public IList<Color> Colors { get; }
	}

	public class PaletteCollection : ObservableCollection<ColorPalette> { }

	/// <summary>
	/// Nothing is drawn or picked here, unlike DevExpress; these settings are only stored.
	/// </summary>
	public class ColorEdit : BaseEdit
	{
		public Thickness ChipMargin { get; set; }
		public ChipSize ChipSize { get; set; }
		public bool ShowDefaultColorButton { get; set; } = true;
		public bool ShowMoreColorsButton { get; set; } = true;
		public bool ShowNoColorButton { get; set; }
		public PaletteCollection Palettes { get; set; } = new PaletteCollection();
	}
}
