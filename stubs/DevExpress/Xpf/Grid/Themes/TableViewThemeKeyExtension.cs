// Stand-in for DevExpress Grid.Themes (commercial, not served): only the members this project uses.
using System.Reflection;
using System.Windows;

namespace DevExpress.Xpf.Grid.Themes
{
	public enum TableViewThemeKeys { PrintCellStyle }

	public class TableViewThemeKeyExtension : ResourceKey
	{
		public TableViewThemeKeys ResourceKey { get; set; }
		public override Assembly Assembly => typeof(TableViewThemeKeyExtension).Assembly;
		public override bool Equals(object obj) => obj is TableViewThemeKeyExtension k && k.ResourceKey == ResourceKey;
		public override int GetHashCode() => ResourceKey.GetHashCode();
	}
}
