/*
 * Work order variant of a custom state, stored in the shared CustomState table and linked to a
 * base WorkOrderState. CreateBaseCustomStates seeds one read-only row per enum value. The Get
 * overloads find a state by shortcut or by base state, trying the cache before the database.
 */
using System;
using System.Linq;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    /// <summary>
    /// The fixed filter on Type limits reads to this variant's rows; both constructors set Type so
    /// that new rows meet it.
    /// </summary>
    [DbTable("CustomState", "(Type IN (1))", default(TableFlags))]
    public class WorkOrderCustomState : CustomState<WorkOrderCustomState>
    {
        public WorkOrderCustomState()
        {
            Type = CustomStateType.WorkOrderState;
        }

        public WorkOrderCustomState(WorkOrderState workOrderState, string shortcut) : base(shortcut)
        {
            Type = CustomStateType.WorkOrderState;
            WorkOrderState = workOrderState;
        }

        public WorkOrderState WorkOrderState
        {
            get
            {
                return BaseState;
            }
            set
            {
                BaseState = value;
            }
        }

        public static Result CreateBaseCustomStates()
        {
            var result = new Result();
            var baseStates = Enum.GetValues(typeof (WorkOrderState));
            foreach (var baseState in baseStates)
            {
                // The enum member name becomes the shortcut, so a member named X is seeded with
                // shortcut X.
                var shortcut = Enum.GetName(typeof (WorkOrderState), baseState);
                var name = ((WorkOrderState)baseState).GetDescription();
                var state = Get(shortcut);
                // Existing shortcuts are skipped, so running the seed again only adds rows for new
                // enum values, and the result holds only the saves made in this run.
                if (state == null)
                {
                    state = new WorkOrderCustomState
                                {
                                    Shortcut = shortcut,
                                    Name = name,
                                    WorkOrderState = (WorkOrderState)baseState,
                                    ReadOnly = true
                                };
                    result.Append(state.Save());
                }
            }
            return result;
        }

        public static WorkOrderCustomState Get(string stateShortcut)
        {
            // The inner call is the predicate overload, not this string overload.
            return GetCached(wos => wos.Shortcut == stateShortcut) ?? Get(wos => wos.Shortcut == stateShortcut);
        }

        public static WorkOrderCustomState Get(WorkOrderState workOrderState)
        {
            // Only read-only rows count, which includes those seeded by CreateBaseCustomStates; a
            // row that is not read-only is ignored even when its base state matches.
            return GetCached(wos => wos.BaseState == workOrderState && wos.ReadOnly == true)
                ?? Get(wos => wos.BaseState == workOrderState && wos.ReadOnly == true);
        }
    }
}
