/*
 * Declares what the authentication code needs from a user: identity, roles and units, a rights map
 * keyed by permission id, rights checks, password matching, and logging on and off.
 */
using System;
using System.Collections.Generic;

namespace Worm.Authentication {
	/// <summary>A user who logs on: its roles and units, and its rights.</summary>
	public interface IUser {
		int Id { get; }
		string LoginName { get; set; }
		string Name { get; set; }
		string TypeName { get; }
		bool IsInSystemRole { get; }
		IEnumerable<Role> Roles { get; }
		DbSet<UserRole> UserRoles { get; }
		IEnumerable<Role> Units { get; }
		Role CurrentUnit { get; set; }
		/// <summary>
		/// In UserBase this map is cached, and UpdatePermissions clears it so the next read builds
		/// it again.
		/// </summary>
		IDictionary<int, AccessRights> Permissions { get; }
		int GetRolePriority(Role role);
		void UpdatePermissions();
		bool HasAccess(int permission, AccessRights rights);
		bool HasAccess(Enum permission, AccessRights rights);
		bool HasTemplateAccess(int permission, AccessRights rights);
		bool IsPasswordMatch(string password);
		Result LogOn(string loginName, string password, bool createSession = true);
		void LogOut();
	}
}
