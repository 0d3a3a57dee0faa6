/*
 * The BOM of a work order, kept in the shared BOM table under type 2, which turns its line
 * reservations into documents. CreateReservation collects this BOM's reservations that are not yet
 * on any document, groups them by store and asks for one reservation document per store for the
 * line's work order. CreateUReservation reverses the documented reservations.
 */
using System.Linq;
using Hydra.Enova;
using Worm;
using Worm.Authentication;
using Worm.Ui.Core;

namespace Lorvirix.Manufacture.Business
{
    [DbTable("BOM", "(Type = 2)"), Permission(Permission.WorkOrderBoms)]
    public class WorkOrderBOM : BOMBase<WorkOrderBOM>
    {
        public WorkOrderBOM()
        {
            Type = BOMType.WorkOrderBOM;
        }

        public Result CreateReservation(WorkOrderLine line)
        {
            Result result = new Result();

            foreach (
                IGrouping<Store, BOMLineRes> reservations in
                    DbObject<BOMLineRes>.Where(r => r.BOMId == Id && r.HMDocumentId == ZeroId)
                        .Load()
                        .GroupBy(r => r.Store))
            {
                // Each store's result is appended, so a failure for one store does not stop the
                // others.
                result.Append(HMDocument.CreateReservationDocument(reservations.ToArray(), line.WorkOrder,
                    reservations.Key));
            }

            return result;
        }

        /// <summary>
        /// Only for closed or canceled work orders: issues one unreservation document per store for
        /// the documented reservations, then deletes the reservations of each store whose document
        /// was made.
        /// </summary>
        public Result CreateUReservation(WorkOrderLine line)
        {
            Result result = new Result();

            if (line.WorkOrderState == WorkOrderState.Closed || line.WorkOrderState == WorkOrderState.Canceled)
            {
                DbSet<BOMLineRes> reservations =
                    DbObject<BOMLineRes>.Where(r => r.BOMId == Id && r.HMDocumentId != ZeroId)
                        .Load();

                foreach (IGrouping<Store, BOMLineRes> groupedReservation in reservations.GroupBy(r => r.Store))
                {
                    Result unreservation = HMDocument.CreateUnReservationDocument(groupedReservation.ToArray(),
                        line.WorkOrder,
                        groupedReservation.Key);
                    result.Append(unreservation);
                    if (unreservation.Succeed)
                        result.Append(new DbSet<BOMLineRes>(groupedReservation).Delete());
                }
            }

            return result;
        }
    }
}
