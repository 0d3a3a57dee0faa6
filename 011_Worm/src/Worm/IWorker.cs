namespace Worm {
	/// <summary>A worker: a bindable view of a context object for one key of its WorkerFactory.</summary>
	public interface IWorker<TContext> {
	}
}
