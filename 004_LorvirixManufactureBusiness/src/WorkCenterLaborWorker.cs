/*
 * Labor worker for one work center: labor and routing lines match on the work center id looked up
 * by shortcut, and only manufactures without a parent are counted.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    public sealed class WorkCenterLaborWorker : LaborWorker
    {
        private int _workCenterId;

        protected override Expression<Func<WorkOrderLabor, bool>> LaborFilter
        {
            get { return bl => bl.WorkCenterId == _workCenterId; }
        }

        protected override Expression<Func<RoutingLine, bool>> RoutingFilter
        {
            get { return rl => rl.WorkCenterId == _workCenterId; }
        }
        
        protected override Expression<Func<Manufacture, bool>> ManufactureFilter
        {
            get { return m => m.ManufactureParentId == DbObject.ZeroId; }
        }

        protected internal override void Init()
        {
            base.Init();
            // Reads only the Id column of the work center with this shortcut. The filters depend
            // on it, so Init must run before they are used.
            _workCenterId = DbObject<WorkCenter>.Where(wc => wc.Shortcut == _shortcut).GetScalar<int>("Id");
        }
    }
}
