/*
 * Labor worker for one process: labor and routing lines match on the process id resolved from the
 * shortcut, and only manufactures without a parent are counted.
 */
using System;
using System.Linq.Expressions;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    public sealed class ProcessLaborWorker : LaborWorker
    {
        private int _processId;

        protected override Expression<Func<WorkOrderLabor, bool>> LaborFilter
        {
            get { return wl => wl.RoutingLine.ProcessId == _processId; }
        }

        protected override Expression<Func<RoutingLine, bool>> RoutingFilter
        {
            get { return rl => rl.ProcessId == _processId; }
        }
        
        protected override Expression<Func<Manufacture, bool>> ManufactureFilter
        {
            get { return m => m.ManufactureParentId == DbObject.ZeroId; }
        }

        /// <summary>
        /// The filters compare against _processId, which stays 0 until this method sets it from the
        /// Process that GetOrCreate returns for the shortcut.
        /// </summary>
        protected internal override void Init()
        {
            base.Init();
            _processId = DbObject<Process>.GetOrCreate(pr => pr.Shortcut == _shortcut).Id;
        }
    }
}
