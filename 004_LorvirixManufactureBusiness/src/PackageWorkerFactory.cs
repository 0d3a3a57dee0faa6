/*
 * Offers one package worker per work center. The keys are the shortcuts of all work centers,
 * loaded once and cached, and each key becomes the shortcut of a new worker.
 */
using System.Collections.Generic;
using System.Linq;
using Worm;

namespace Lorvirix.Manufacture.Business
{
	public class PackageWorkerFactory : WorkerFactory<PackageWorker, SalesOrder>
	{
		public PackageWorkerFactory()
		{
		}

		public PackageWorkerFactory(SalesOrder context)
			: base(context)
		{
		}

		private Dictionary<object, string> _keys;

		public override Dictionary<object, string> Keys => _keys ?? (_keys = DbObject<WorkCenter>.All().Load().ToDictionary(p => (object)p.Shortcut, p => p.Shortcut));

		protected override PackageWorker CreateWorker(object key, SalesOrder order)
		{
			return new PackageWorker((string)key, order);
		}
	}
}
