/*
 * Kinds of ResultMessage; Warn equals Warning, and Result.Fail counts only Error.
 */
namespace Worm {
	public enum ResultMessageType {
		Info,
		Warning,
		Warn = Warning,
		Error,
		Success,
		Debug,
		SaveOrDeleteError
	}
}
