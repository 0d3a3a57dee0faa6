using System;

namespace Worm {
	/// <summary>A result reported to Factory.Trace listeners (the log).</summary>
	public class TraceEventArgs : EventArgs {
		public Result Result { get; }

		public TraceEventArgs(Result result) {
			Result = result;
		}
	}
}
