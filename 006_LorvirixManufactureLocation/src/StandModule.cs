/*
 * StandModule registers the database adapters for stands, their links, types, definitions and
 * operations.
 */
namespace Lorvirix.Manufacture.Location
{
    using System.Collections.Generic;
    using Worm;

    public class StandModule : WormModule
    {
        public override IEnumerable<TableAdapter> RegisteredAdapters
        {
            get
            {
                yield return Stand.Adapter;
                yield return StandLink.Adapter;
                yield return StandType.Adapter;
                yield return StandDef.Adapter;
                yield return StandOperation.Adapter;
            }
        }
    }
}
