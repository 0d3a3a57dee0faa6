using System;

namespace Worm.Ui.Core {
	/// <summary>Shared pieces the views' XAML names by x:Static.</summary>
	public static class BaseUiElements {
		/// <summary>WPF's own converter (true: Visible, false: Collapsed), made by name as this assembly does not reference WPF; null without WPF.</summary>
		public static readonly object BooleanToVisibilityConverter =
			Type.GetType("System.Windows.Controls.BooleanToVisibilityConverter, PresentationFramework") is Type type ? Activator.CreateInstance(type) : null;
	}
}
