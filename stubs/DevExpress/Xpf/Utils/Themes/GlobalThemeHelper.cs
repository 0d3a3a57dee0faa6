// Stand-in for DevExpress Utils.Themes (commercial, not served): only the members this project uses.
namespace DevExpress.Xpf.Utils.Themes
{
	public class GlobalThemeHelper
	{
		public static GlobalThemeHelper Instance { get; } = new GlobalThemeHelper();
		public string ApplicationThemeName { get; set; }
	}
}
