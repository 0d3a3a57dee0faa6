/*
 * Base for work order state objects built from WorkOrderState enum values rather than database
 * rows: the enum name becomes the shortcut, its description becomes the name, and the Id is
 * derived from the shortcut.
 */
using Worm;
using Worm.Ui.Core;

namespace Lorvirix.Manufacture.Business
{
    [InvisibleInBusinessObjectList]
    public abstract class WorkOrderStateBase<T> : DbObject<T> where T : WorkOrderStateBase<T>, new()
    {
        public WorkOrderStateBase()
        {
        }

        public WorkOrderStateBase(WorkOrderState workOrderState)
        {
            State = workOrderState;
            Shortcut = workOrderState.ToString();
            Name = workOrderState.GetDescription();
        }

        /// <summary>
        /// The Id is computed from Shortcut on every read, so objects with equal shortcuts get
        /// equal ids.
        /// </summary>
        public override int Id => UiHelper.GetUniqueId(Shortcut);

        [DbField]
        public string Shortcut { get; set; }

        [DbField]
        public string Name { get; set; }

        /// <summary>
        /// Only the enum constructor sets State; the parameterless constructor leaves it at the
        /// enum's default.
        /// </summary>
        public WorkOrderState State { get; }

        public override Result Reload(bool bypassCache)
        {
            // Reload and Load touch no storage and just return a new Result, so these objects are
            // never refreshed from the database.
            return new Result();
        }

        public override Result Load(int id, bool bypassCache)
        {
            return new Result();
        }
    }
}
