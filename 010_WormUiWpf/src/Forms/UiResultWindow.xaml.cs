/*
 * Shows the messages of a Result in a window, either modal or modeless, with optional yes/no
 * confirmation buttons. The static helpers open nothing and return false when the result is null
 * or has no messages.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Worm.Ui.Wpf.Forms
{
	/// <summary>
	/// Interaction logic for UiResultWindow.xaml
	/// </summary>
	public partial class UiResultWindow
	{
		public UiResultWindow(Result result) : this(null, result)
		{
		}

		/// <summary>
		/// A null or empty title keeps the title set in XAML.
		/// </summary>
		public UiResultWindow(string title, Result result)
		{
			InitializeComponent();
			if(!string.IsNullOrEmpty(title))
				Title = title;

			resulList.DataContext = result;
		}

		public UiResultWindow(string title, Result result, bool showConfirmation) : this(title, result)
		{
			if(!showConfirmation)
				return;

			// The yes/no buttons are made visible only when confirmation is requested.
			spWarningBtns.Visibility = Visibility.Visible;
		}

		public static bool ShowDialog(Result result)
		{
			return ShowDialog(null, result);
		}

		public static bool ShowDialog(string title, Result result)
		{
			if(result == null)
				return false;

			if(result.HasMessages)
			{
				var window = new UiResultWindow(title, result);
				window.ShowDialog();
				// Here true means only that a window was shown, not what the user chose.
				return true;
			}

			return false;
		}

		public static bool ShowConfirmDialog(Result result)
		{
			return ShowConfirmDialog(null, result);
		}

		public static bool Show(string title, Result result)
		{
			if(result == null || !result.HasMessages)
				return false;

			var window = new UiResultWindow(title, result);
			window.Show();
			return true;
		}

		public static void Show(Result result)
		{
			Show(null, result);
		}

		public static bool ShowConfirmDialog(string title, Result result)
		{
			if(result == null || !result.HasMessages)
				return false;

			var window = new UiResultWindow(title, result, true);
			window.ShowDialog();
			// A dialog closed without Yes or No leaves DialogResult null, which counts as false.
			return window.DialogResult ?? false;
		}

		private void BtnNoClick(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}

		private void BtnYesClick(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}
	}
}
