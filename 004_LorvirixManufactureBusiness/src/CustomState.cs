/*
 * Base class for user-defined states stored as authorized database objects, each with an indexed
 * type, a base WorkOrderState it maps to and a unique shortcut. Records flagged read-only can be
 * inserted, but any later save is rejected in the save hook before the base save logic runs.
 */
using Worm;
using Worm.Authentication;
using Worm.Ui.Core;

namespace Lorvirix.Manufacture.Business
{
    public abstract class CustomState<T> : AuthorizedObject<T> where T : CustomState<T>, new()
    {
        protected CustomState()
        {
        }

        protected CustomState(string shortcut)
        {
            Shortcut = shortcut;
        }

        [DbField(FieldFlags.Override | FieldFlags.Index)]
        public CustomStateType Type { get; set; }

        [DbField(FieldFlags.Index)]
        public WorkOrderState BaseState { get; set; }

        [DbField(FieldFlags.Override | FieldFlags.Unique)]
        public string Shortcut { get; set; }

        [DbField(FieldFlags.Override)]
        public string Name { get; set; }

        [DbField("IsReadOnly", FieldFlags.Index)]
        protected bool ReadOnly { get; set; }

        protected override void OnBeforeSave(Result result)
        {
            // New records pass this check whatever ReadOnly holds, so a read-only state can still
            // be saved the first time.
            if (!IsNew && ReadOnly)
            {
                result.AddError("Nie można modyfikować stanów podstawowych");
            }

            // The base hook runs even after the error is added, so its own checks also add to the
            // same result.
            base.OnBeforeSave(result);
        }
    }
}
