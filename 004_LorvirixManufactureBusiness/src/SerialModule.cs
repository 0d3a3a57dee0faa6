/*
 * Exposes five table adapters, one per serial-related entity type, through RegisteredAdapters; the
 * iterator yields them lazily and in a fixed order on each enumeration.
 */
using System.Collections.Generic;
using Worm;

namespace Lorvirix.Manufacture.Business
{
	public class SerialModule : WormModule
	{
        public override IEnumerable<TableAdapter> RegisteredAdapters
        {
            get
            {
                yield return DbObject<Serial>.Adapter;
                yield return DbObject<SerialDefinition>.Adapter;
                yield return DbObject<SerialDocument>.Adapter;
                yield return DbObject<SerialEvent>.Adapter;
                yield return DbObject<SerialState>.Adapter;
            }
        }
    }
}
