/*
 * Labor worker for one machine: labor rows match on the machine shortcut, no routing line ever
 * matches, and only manufactures without a parent are counted.
 */
using System;
using System.Linq.Expressions;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    public sealed class MachineLaborWorker : LaborWorker
    {
        protected override Expression<Func<WorkOrderLabor, bool>> LaborFilter
        {
            get { return bl => bl.Machine.Shortcut == _shortcut; }
        }

        protected override Expression<Func<RoutingLine, bool>> RoutingFilter
        {
            get { return bl => false; }
        }
        
        protected override Expression<Func<Manufacture, bool>> ManufactureFilter
        {
            get { return m => m.ManufactureParentId == DbObject.ZeroId; }
        }

        public override string ToString()
        {
            // A missing quantity prints as an empty string; otherwise, under an en-US culture,
            // 1234.6 prints as W:1,235.
            if (LaborQty == null)
            {
                return "";
            }
            return string.Format("W:{0:N0}", LaborQty);
        }
    }
}
