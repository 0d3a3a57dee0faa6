/*
 * Provides an in-memory list of work order states for purchase views: a leading "None" entry for
 * items without work orders, followed by one entry per WorkOrderState value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Worm;
using Worm.Features;
using Worm.Ui.Core;

namespace Lorvirix.Manufacture.Business
{
    [InvisibleInBusinessObjectList]
    public class PurchaseWorkOrderState : WorkOrderStateBase<PurchaseWorkOrderState>
    {
        private static IDbSet _items;

        public PurchaseWorkOrderState()
        {
        }

        public PurchaseWorkOrderState(WorkOrderState workOrderState) : base(workOrderState)
        {
        }

        /// <summary>
        /// Built once and cached in the static field. The "None" entry uses the parameterless
        /// constructor, so its State keeps the enum's default value; its Id comes from its own
        /// shortcut.
        /// </summary>
        public static DbSet<PurchaseWorkOrderState> Items => (DbSet<PurchaseWorkOrderState>)(_items ?? (_items = new DbSet<PurchaseWorkOrderState>(new List<PurchaseWorkOrderState>{new PurchaseWorkOrderState
        {
            Shortcut = "None",
            Name = "Bez zleceń"
        }}.Union(Enum.GetValues(typeof(WorkOrderState)).OfType<WorkOrderState>().Select(s => new PurchaseWorkOrderState(s))))));
    }
}
