using System;
using System.Collections.Generic;
using System.Linq;
using Worm.Authentication;

namespace Worm {
	/// <summary>The rights a role or a user has to one property of a class; a property with no entry is open.</summary>
	[DbTable("PropertyPermission")]
	public class PropertyPermission : DbObject<PropertyPermission> {
		private static List<PropertyPermission> _all;

		static PropertyPermission() {
			Session.UserLoggedOn += (s, e) => _all = null;
		}

		[DbField(200, FieldFlags.Required)]
		public string ObjectType { get; set; }

		[DbField(200, FieldFlags.Required)]
		public string PropertyName { get; set; }

		[DbField(FieldFlags.Nullable)]
		public int? RoleId { get; set; }

		[DbField(FieldFlags.Nullable)]
		public int? UserId { get; set; }

		[DbField]
		public PropertyRights Rights { get; set; }

		private static IEnumerable<PropertyPermission> For(Type type, string property) {
			List<PropertyPermission> all = _all ?? (_all = All().Load());
			return all.Where(p => p.ObjectType == type?.FullName && p.PropertyName == property);
		}

		/// <summary>The logged user's rights to the property (Write, writable but not required, with nobody logged or in a system role).</summary>
		public static PropertyRights Get(Type type, string property) {
			IUser user = Session.LoggedUser;
			return user == null || user.IsInSystemRole ? PropertyRights.Write : AggregateRights(type, property, user, false);
		}

		/// <summary>The user's own entry when a user is given, else the role's entry, or null.</summary>
		public static PropertyPermission Get(Type type, string property, IUser user, Role role) {
			return user != null ? For(type, property).FirstOrDefault(p => p.UserId == user.Id)
				: For(type, property).FirstOrDefault(p => role != null && p.RoleId == role.Id);
		}

		/// <summary>The user's own entry unless onlyRoles, else the widest rights of the user's roles' entries; Write with no entry.</summary>
		public static PropertyRights AggregateRights(Type type, string property, IUser user, bool onlyRoles) {
			PropertyPermission own = onlyRoles ? null : Get(type, property, user, null);
			if (own != null)
				return own.Rights;
			var roleIds = new HashSet<int>(user.UserRoles.Select(ur => ur.RoleId));
			PropertyPermission[] entries = For(type, property).Where(p => p.RoleId.HasValue && roleIds.Contains(p.RoleId.Value)).ToArray();
			return entries.Length == 0 ? PropertyRights.Write : entries.Max(p => p.Rights);
		}

		public static Result Set(Type type, string property, PropertyRights rights, IUser user) => Set(type, property, rights, user, null);

		public static Result Set(Type type, string property, PropertyRights rights, Role role) => Set(type, property, rights, null, role);

		private static Result Set(Type type, string property, PropertyRights rights, IUser user, Role role) {
			PropertyPermission entry = Get(type, property, user, role) ??
				new PropertyPermission { ObjectType = type.FullName, PropertyName = property, UserId = user?.Id, RoleId = user == null ? role?.Id : null };
			entry.Rights = rights;
			Result result = entry.Save();
			_all = null;
			return result;
		}
	}
}
