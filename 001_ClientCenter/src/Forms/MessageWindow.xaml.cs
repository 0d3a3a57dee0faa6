/*
 * Shows a modal message window with a system icon and a message whose text may carry inline tokens
 * written as {name(arg):text}. The constructor sets the title and icon, then turns the message
 * into WPF inlines. Plain runs fill the gaps between tokens, and link and bold tokens become a
 * hyperlink or a bold span. Show blocks in ShowDialog until OK closes the window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Icon = System.Drawing.Icon;

namespace ClientCenter.Forms
{
	public partial class MessageWindow
	{
		public MessageWindow()
		{
			InitializeComponent();
		}

		#region Ctor(string message, string title, MessageBoxButton buttons, MessageBoxImage icon)
		public MessageWindow
		(
			string message,
			string title,
			MessageBoxButton buttons,
			MessageBoxImage icon
		)
			: this()
		{
			Title = title;
			Icon.Source = GetIconBitmap(icon);

			ToImageSource(SystemIcons.Error);

			Message.Inlines.AddRange(GetInlines(message));
		}
		#endregion

		#region Конвертировать прикладную иконку сообщения во внутренний тип
		/// <summary>
		/// Hand maps to the error icon, Exclamation to warning, Asterisk to information and
		/// Question to question. None and any other value fall back to the information icon.
		/// </summary>
		private static ImageSource GetIconBitmap(MessageBoxImage icon)
		{
			switch (icon)
			{
				case MessageBoxImage.Hand: return ToImageSource(SystemIcons.Error);
				case MessageBoxImage.Exclamation: return ToImageSource(SystemIcons.Warning);
				case MessageBoxImage.Asterisk: return ToImageSource(SystemIcons.Information);
				case MessageBoxImage.Question: return ToImageSource(SystemIcons.Question);

				default: return ToImageSource(SystemIcons.Information);
			}
		}
		#endregion

		#region Конвертировать системную иконку в иконку WPF
		private static ImageSource ToImageSource(Icon icon)
		{
			return Imaging.CreateBitmapSourceFromHIcon(
				icon.Handle,
				Int32Rect.Empty,
				BitmapSizeOptions.FromEmptyOptions());
		}
		#endregion

		#region Конвертировать текст сообщения во встроенный тип

		#region GetInlines(string input)
		private static IEnumerable<Inline> GetInlines(string input)
		{
			// The lazy groups make arg end at the first "):" and txt at the first closing brace,
			// so the token text cannot itself contain a closing brace.
			var regex = new Regex(@"\{(?<fun>\w+)\((?<arg>.*?)\)\:(?<txt>.*?)\}");

			var matches = regex.Matches(input);

			var index = 0;

			foreach (Match match in matches)
			{
				// Example: for "Press {bold():Save} now" the match starts at 6, so count is 6 and
				// "Press " is emitted, then index moves past the 13-character token to 19.
				var count = match.Index - index;

				yield return new Run(input.Substring(index, count));

				index += count;

				yield return GetInline(match);

				index += match.Length;
			}

			// This emits the trailing text, " now" in the example. An empty message yields no
			// inlines at all.
			if (index < input.Length)
				yield return new Run(input.Substring(index));
		}
		#endregion

		#region GetInline(Match match)
		private static Inline GetInline(Match match)
		{
			var groups = match.Groups;

			// The name is lower-cased so tokens match in any case. Unknown names give plain text,
			// and their arg is dropped.
			var fun = groups["fun"].Value.ToLower();

			var arg = groups["arg"].Value;

			var run = new Run( groups["txt"].Value);

			switch (fun)
			{
				case "link":
					var link = new Hyperlink(run) { Tag = arg };

					// The target is read back from Tag when the link is clicked and opened through
					// the shell.
					link.Click += (s, e) => Process.Start(new ProcessStartInfo((string)((Hyperlink)s).Tag) { UseShellExecute = true });

					return link;

				case "bold":
					return new Bold(run);

				default:
					return run;
			}
		}
		#endregion

		#endregion

		#region OkClick(object sender, RoutedEventArgs e)
		private void OkClick(object sender, RoutedEventArgs e)
		{
			DialogResult = true;

			Close();
		}
		#endregion

		#region Show(string message, string title, MessageBoxButton buttons, MessageBoxImage icon)
		public static void Show
		(
			string message,
			string title,
			MessageBoxButton buttons,
			MessageBoxImage icon
		)
		{
			new MessageWindow(
				message,
				title,
				buttons,
				icon)
				.ShowDialog();
		}
		#endregion
	}
}
