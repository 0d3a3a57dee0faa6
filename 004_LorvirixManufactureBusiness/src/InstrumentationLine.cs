/*
 * Maps BOMItem rows with Type 4 as instrumentation lines; after saving, it signals a BOMLine
 * change before the base after-save step runs.
 */
using System;
using Worm;
using Worm.Authentication;

namespace Lorvirix.Manufacture.Business
{
    [Serializable]
    [Permission(Permission.Instrumentation)]
    [DbTable("BOMItem", "(Type = 4)")] // InstrumentationLine
    public class InstrumentationLine : LineBase<InstrumentationLine>
    {
        protected override void OnAfterSave(Result result)
        {
            this.NotifyLineChanged<BOMLine>();
            base.OnAfterSave(result);
        }
    }
}
