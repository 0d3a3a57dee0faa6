using System.Collections.Generic;

namespace Worm {
	/// <summary>The table of the roles' and users' rights to single properties.</summary>
	public class PropertyPermissionModule : WormModule {
		public override IEnumerable<TableAdapter> RegisteredAdapters {
			get { yield return DbObject<PropertyPermission>.Adapter; }
		}
	}
}
