using System;
using System.Collections.Generic;

namespace Worm {
	public interface IWorkerFactory {
		/// <summary>The keys (index values) and their captions.</summary>
		Dictionary<object, string> Keys { get; }
		Type WorkerType { get; }
	}
}
