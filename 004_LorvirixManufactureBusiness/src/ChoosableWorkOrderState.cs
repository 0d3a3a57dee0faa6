/*
 * Exposes an in-memory set of selectable work order states, one entry per WorkOrderState enum
 * value, built from the enum rather than from database rows.
 */
using System;
using System.Linq;
using Worm;
using Worm.Ui.Core;

namespace Lorvirix.Manufacture.Business
{
    public class ChoosableWorkOrderState : WorkOrderStateBase<ChoosableWorkOrderState>
    {
        private static IDbSet _items;

        public ChoosableWorkOrderState()
        {
        }

        public ChoosableWorkOrderState(WorkOrderState workOrderState) : base(workOrderState)
        {
        }

        /// <summary>
        /// The set is built on first access, cached in the static field and reused by every later
        /// call; entries follow the order Enum.GetValues returns.
        /// </summary>
        public static DbSet<ChoosableWorkOrderState> Items => (DbSet<ChoosableWorkOrderState>)(_items ?? (_items = new DbSet<ChoosableWorkOrderState>(Enum.GetValues(typeof(WorkOrderState)).OfType<WorkOrderState>().Select(s => new ChoosableWorkOrderState(s)))));
    }
}
