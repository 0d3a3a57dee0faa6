/*
 * Registers the Revision adapter, so this module's tables include the revisions table.
 */
using System.Collections.Generic;

namespace Worm.Revisions {
	/// <summary>The revisions table.</summary>
	public class RevisionModule : WormModule {
		public override IEnumerable<TableAdapter> RegisteredAdapters {
			get { yield return DbObject<Revision>.Adapter; }
		}
	}
}
