// Stand-in for DevExpress Core (commercial, not served): only the members this project uses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;

namespace DevExpress.Xpf.Core
{
	public enum ScrollBars { None, Auto, Visible }

	public class DXWindow : Window { }

	public static class DXGridDataController
	{
		/// <summary>
		/// This stub only stores the value and nothing here reads it, whereas DevExpress uses it to
		/// turn off its checks for cross-thread data access.
		/// </summary>
		public static bool DisableThreadingProblemsDetection { get; set; }
	}

	public class DXFrameworkContentElement : FrameworkContentElement { }

	public class DXContentPresenter : ContentPresenter { }

	public class DropFadeTransitionEffect : ShaderEffect
	{
		protected override Freezable CreateInstanceCore() => new DropFadeTransitionEffect();
	}

	public interface ISplashScreen
	{
		void Progress(double value);
		void CloseSplashScreen();
		void SetProgressState(bool isIndeterminate);
	}

	public class Theme
	{
		public static readonly Theme Office2019White = new Theme("Office2019White");
		public static readonly Theme Office2019DarkGray = new Theme("Office2019DarkGray");
		public static readonly Theme Office2019Black = new Theme("Office2019Black");
		public static readonly Theme Office2019Colorful = new Theme("Office2019Colorful");
		public static readonly Theme DeepBlue = new Theme("DeepBlue");

		public Theme(string name) { Name = name; }
		public string Name { get; }
	}

	public class DXTabItem : HeaderedContentControl
	{
		public DevExpress.Utils.DefaultBoolean AllowHide { get; set; }
	}

	public class DXTabControl : Selector
	{
		public new event TabControlSelectionChangedEventHandler SelectionChanged;

		protected override void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			base.OnSelectionChanged(e);
			SelectionChanged?.Invoke(this, new TabControlSelectionChangedEventArgs(SelectedItem));
		}
	}

	public delegate void TabControlSelectionChangedEventHandler(object sender, TabControlSelectionChangedEventArgs e);

	public class TabControlSelectionChangedEventArgs : RoutedEventArgs
	{
		public TabControlSelectionChangedEventArgs(object newItem) { NewSelectedItem = newItem; }
		public object NewSelectedItem { get; }
	}
}
