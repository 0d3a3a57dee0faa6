using System.Collections.Generic;

namespace Worm.Authentication {
	/// <summary>The tables of roles, rights and sessions.</summary>
	public class AuthenticationModule : WormModule {
		/// <summary>Whether logging on opens a row in the sessions table.</summary>
		public static bool UseSessions { get; set; }

		public AuthenticationModule(bool useSessions = false) {
			UseSessions = useSessions;
		}

		public override IEnumerable<TableAdapter> RegisteredAdapters {
			get {
				yield return DbObject<Role>.Adapter;
				yield return DbObject<UserRole>.Adapter;
				yield return DbObject<RolePermission>.Adapter;
				yield return DbObject<Session>.Adapter;
			}
		}
	}
}
