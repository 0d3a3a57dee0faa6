using System;
using System.Linq;

namespace Worm {
	/// <summary>The program's message log (Instance.Result, shown by the log panel); asks the UI through Showing to show a result.</summary>
	public class Log {
		public static Log Instance { get; } = new Log();

		public Result Result { get; } = new Result();

		/// <summary>Raised when a logged result is to be shown to the user (the bool: in a window, else as a message).</summary>
		public static event Action<Result, bool> Showing;

		/// <summary>Adds the result's warnings and errors to the log, and its infos when loadMessages.</summary>
		public static void Add(Result result, bool showWindow = false, bool showMessage = true, bool loadMessages = true) {
			if (result == null)
				return;
			lock (Instance) {
				foreach (ResultMessage m in result.Messages.ToList().Where(m => loadMessages || m.Type != ResultMessageType.Info))
					Instance.Result.Messages.Add(m);
			}
			if ((showWindow || showMessage && result.Fail) && result.HasMessages)
				Showing?.Invoke(result, showWindow);
		}

		public static void Add(string message, ResultMessageType type, bool showWindow = false) {
			var result = new Result();
			result.Messages.Add(new ResultMessage(type, null, message));
			Add(result, showWindow);
		}

		public static void ClearLog() {
			lock (Instance)
				Instance.Result.Messages.Clear();
		}
	}
}
