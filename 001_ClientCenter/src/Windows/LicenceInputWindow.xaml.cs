/*
 * Modal dialog that asks for a licence key while showing a link the user can open through the
 * shell or copy. The caller reads EnteredKey after ShowDialog: DialogResult is true after OK and
 * false after Cancel.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace ClientCenter.Windows
{
	public partial class LicenceInputWindow
	{
		public string EnteredKey
		{
			get { return Text.Text; }
		}

		public LicenceInputWindow()
		{
			InitializeComponent();
		}

		#region Ctor(string url)
		public LicenceInputWindow(string url)
			: this()
		{
			Link.Inlines.Add(url);

			// new Uri throws if url is not an absolute URI, so the window cannot be built from a
			// relative or malformed address.
			Link.NavigateUri = new Uri(url);

			Link.RequestNavigate += (s, e) =>
			{
				Process.Start(new ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
			};
		}
		#endregion

		#region OkClick(object sender, RoutedEventArgs e)
		private void OkClick(object sender, RoutedEventArgs e)
		{
			DialogResult = true;

			Close();
		}
		#endregion

		#region CancelClick(object sender, RoutedEventArgs e)
		private void CancelClick(object sender, RoutedEventArgs e)
		{
			DialogResult = false;

			Close();
		}
		#endregion

		#region CopyLink(object sender, RoutedEventArgs e)
		private void CopyLink(object sender, RoutedEventArgs e)
		{
			Clipboard.SetText(Link.NavigateUri.ToString());
		}
		#endregion
	}
}
