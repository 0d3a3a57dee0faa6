/*
 * Builds one labor worker per shortcut key for a single database context and caches it. Later
 * requests for the same shortcut return the cached instance, not a new one.
 */
using System.Collections.Generic;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    public abstract class LaborWorkerFactory<TWorker> : WorkerFactory<TWorker, IDbObject>
        where TWorker : LaborWorker, new()
    {
        private readonly LaborWorkerType _contextType;
        private readonly Dictionary<string, TWorker> _workers = new Dictionary<string, TWorker>();

        /// <summary>
        /// Leaves the context type at its default value; only the public constructor sets it.
        /// </summary>
        protected LaborWorkerFactory()
        {
        }

        public LaborWorkerFactory(IDbObject context, LaborWorkerType contextType) : base(context)
        {
            _contextType = contextType;
        }

        protected override TWorker CreateWorker(object key, IDbObject context)
        {
            var shortcut = (string)key;
            TWorker worker;
            if (_workers.TryGetValue(shortcut, out worker))
            {
                return worker;
            }

            // The context, context type and shortcut are set before Init runs, because subclass
            // Init methods read the shortcut.
            worker = new TWorker
            {
                _context = context,
                _laborWorkerType = _contextType,
                _shortcut = shortcut,
            };

            worker.Init();
            _workers.Add(shortcut, worker);
            return worker;
        }
    }
}
