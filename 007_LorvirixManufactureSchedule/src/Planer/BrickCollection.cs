using System.Collections.Generic;

namespace Lorvirix.Manufacture.Schedule.Planer
{
    public sealed class BrickCollection : List<Brick>
    {
        /// <summary>
        /// Marks an edited brick so its end and conflicts are worked out again.
        /// </summary>
        public void SetItemChanged(Brick brick) => brick.Reset();
    }
}
