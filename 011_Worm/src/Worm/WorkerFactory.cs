using System;
using System.Collections.Generic;

namespace Worm {
	/// <summary>Gives a worker per key for one context object; bound as Factory[key].Member.</summary>
	public abstract class WorkerFactory<TWorker, TContext> : IWorkerFactory {
		protected WorkerFactory() { }

		protected WorkerFactory(TContext context) {
			Context = context;
		}

		public TContext Context { get; }

		public abstract Dictionary<object, string> Keys { get; }

		public Type WorkerType => typeof(TWorker);

		public TWorker this[object key] => CreateWorker(key, Context);

		protected abstract TWorker CreateWorker(object key, TContext context);
	}
}
