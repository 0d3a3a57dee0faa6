/*
 * Stores a role row and lazily loads its RolePermission entries. Saving writes the loaded entries
 * back and deletes the ones that were removed from the set. Deleting the role also deletes its
 * user links and permission entries. Changed fires after each save that succeeds and after each
 * delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Worm.Authentication {
	/// <summary>A role (or, with IsUnit, a department) and the rights it gives per permission id.</summary>
	[DbTable("Role")]
	public class Role : DbObject<Role> {
		private RolePermissionSet _permissions;

		/// <summary>Raised after a role is saved or deleted.</summary>
		public static event EventHandler Changed;

		[DbField(100, FieldFlags.Required)]
		public string Name { get; set; }

		/// <summary>Users of a system role may do everything.</summary>
		[DbField]
		public bool IsSystem { get; set; }

		[DbField]
		public bool IsUnit { get; set; }

		/// <summary>
		/// The entries are loaded once; a new role has no Id yet, so it starts with an empty set.
		/// Clear drops the set, so the next read loads it again.
		/// </summary>
		public RolePermissionSet Permissions => _permissions ?? (_permissions = new RolePermissionSet(IsNew ? new RolePermission[0] : DbObject<RolePermission>.Where(rp => rp.RoleId == Id).Load()));

		public RolePermission GetPermission(int permission) => Permissions.FirstOrDefault(rp => rp.Permission == permission);

		/// <summary>The users given this role.</summary>
		public IEnumerable<TUser> GetUsers<TUser>() where TUser : UserBase<TUser>, new() {
			return DbObject<UserRole>.Where(ur => ur.RoleId == Id).Load().Select(ur => DbObject<TUser>.Get(ur.UserId)).Where(u => u != null);
		}

		public override void Clear() {
			base.Clear();
			_permissions = null;
		}

		protected override void OnAfterSave(Result result) {
			base.OnAfterSave(result);
			// When the set was never read, the stored entries are left as they are.
			if (_permissions != null) {
				// Stored rows whose Id no longer appears in the set are the ones removed from it.
				foreach (RolePermission removed in DbObject<RolePermission>.Where(rp => rp.RoleId == Id).Load().Where(rp => _permissions.All(x => x.Id != rp.Id)))
					result.Append(removed.Delete());
				foreach (RolePermission rp in _permissions) {
					// The role's Id is set here because a new role only gets its Id from this
					// save.
					rp.RoleId = Id;
					result.Append(rp.Save());
				}
			}
			if (result.Succeed)
				Changed?.Invoke(this, EventArgs.Empty);
		}

		protected override void OnAfterDelete(Result result) {
			base.OnAfterDelete(result);
			DbObject<UserRole>.Where(ur => ur.RoleId == Id).Delete();
			DbObject<RolePermission>.Where(rp => rp.RoleId == Id).Delete();
			Changed?.Invoke(this, EventArgs.Empty);
		}

		public override string ToString() => Name;
	}
}
