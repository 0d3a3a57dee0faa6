/*
 * Forwards the program's window, form and view events to the subscribers of one static event, with
 * the args' Source as sender.
 */
using System;
using System.Runtime.CompilerServices;

namespace Worm.Ui.Core {
	/// <summary>The program's window, form and view events, raised to the handlers of Raised (scripts, plugins).</summary>
	public static class UiApplicationEvent {
		public static event EventHandler<UiApplicationEventArgs> Raised;

		private static void Raise(UiApplicationEventArgs args, [CallerMemberName] string name = null) {
			// CallerMemberName gives the caller's name, e.g. OnFormClosing, and cutting the first
			// two characters leaves "FormClosing", so each caller's name starts with "On".
			args.EventName = name.Substring(2);
			Raised?.Invoke(args.Source, args);
		}

		public static void OnApplicationStarted(UiApplicationEventArgs args) => Raise(args);
		public static void OnApplicationClosing(UiApplicationEventArgs args) => Raise(args);
		public static void OnFormLoaded(UiApplicationEventArgs args) => Raise(args);
		public static void OnFormClosing(UiApplicationEventArgs args) => Raise(args);
		public static void OnFormClosed(UiApplicationEventArgs args) => Raise(args);
		public static void OnViewLoading(UiApplicationEventArgs args) => Raise(args);
		public static void OnViewLoaded(UiApplicationEventArgs args) => Raise(args);
	}
}
