/*
 * Holds the rights for one permission id, owned either by a role through RoleId or by a single
 * user through UserId.
 */
namespace Worm.Authentication {
	/// <summary>The rights a role, or one user (IsUser), has for a permission id.</summary>
	[DbTable("RolePermission")]
	public class RolePermission : DbObject<RolePermission> {
		private IUser _user;

		[DbField(FieldFlags.Nullable | FieldFlags.Indexed)]
		public int? RoleId { get; set; }

		[DbField(FieldFlags.Nullable | FieldFlags.Indexed)]
		public int? UserId { get; set; }

		[DbField("PermissionId")]
		public int Permission { get; set; }

		[DbField]
		public AccessRights Rights { get; set; }

		public bool IsUser => UserId.HasValue;

		public Role Role {
			get => DbObject<Role>.Get(RoleId);
			set => RoleId = value?.Id;
		}

		/// <summary>
		/// The getter returns only what was last set here, so after a load UserId can be filled
		/// while User is null.
		/// </summary>
		public IUser User {
			get => _user;
			set {
				_user = value;
				UserId = value?.Id;
			}
		}
	}
}
