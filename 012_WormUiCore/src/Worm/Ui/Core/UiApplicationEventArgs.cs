using System.ComponentModel;

namespace Worm.Ui.Core {
	/// <summary>An event of the program's window, form or view; handlers of a "-ing" event may cancel it.</summary>
	public class UiApplicationEventArgs : CancelEventArgs {
		public UiApplicationEventArgs(object source) {
			Source = source;
		}

		public object Source { get; }
		/// <summary>Name of the event, e.g. "FormClosing".</summary>
		public string EventName { get; internal set; }
	}
}
