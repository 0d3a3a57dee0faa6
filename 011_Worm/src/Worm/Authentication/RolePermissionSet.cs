using System.Collections.Generic;

namespace Worm.Authentication {
	/// <summary>A role's permission entries.</summary>
	public class RolePermissionSet : DbSet<RolePermission> {
		public RolePermissionSet(IEnumerable<RolePermission> items) : base(items) { }

		/// <summary>Adds the entry for the permission id.</summary>
		public void Add(int permission, RolePermission rolePermission) {
			rolePermission.Permission = permission;
			Add(rolePermission);
		}
	}
}
