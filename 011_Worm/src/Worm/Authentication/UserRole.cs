namespace Worm.Authentication {
	/// <summary>A role (or unit) given to a user, with its priority among the user's roles.</summary>
	[DbTable("UserRole")]
	public class UserRole : DbObject<UserRole> {
		private Role _role;

		[DbField(FieldFlags.Indexed)]
		public int UserId { get; set; }

		[DbField(FieldFlags.Indexed)]
		public int RoleId { get; set; }

		[DbField]
		public int Priority { get; set; }

		public Role Role {
			get => _role != null && _role.Id == RoleId ? _role : _role = DbObject<Role>.Get(RoleId);
			set {
				_role = value;
				RoleId = value?.Id ?? 0;
			}
		}
	}
}
