using System;

namespace Worm {
	/// <summary>An error carrying a Result (its messages make the exception's message).</summary>
	public class WormException : Exception {
		public Result Result { get; }

		public WormException(Result result) : base(result?.ToString()) {
			Result = result ?? new Result();
		}

		public WormException(string message) : this(new Result().AddError(message)) { }
	}
}
