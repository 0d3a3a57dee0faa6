using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Worm.Resource;

namespace Worm.Authentication {
	/// <summary>
	/// A user table: login name, password hash, roles (and units, the roles marked IsUnit), the
	/// user's own permission entries, the rights they add up to, and logging on and off.
	/// </summary>
	public abstract class UserBase<T> : DbObject<T>, IUser where T : UserBase<T>, new() {
		private const int SaltSize = 16, HashSize = 32, Iterations = 10000;
		private DbSet<UserRole> _userRoles;
		private DbSet<RolePermission> _userRolePermissions;
		private Dictionary<int, AccessRights> _permissions;
		private Role _currentUnit;

		/// <summary>Passwords are stored as a plain SHA-256 of the text instead of a salted PBKDF2 hash.</summary>
		public static bool UseSimpleHashing { get; set; }

		[DbField(100, FieldFlags.Required | FieldFlags.Unique)]
		public string LoginName { get; set; }

		[DbField(200)]
		public string Name { get; set; }

		[DbField(200)]
		public string PasswordHash { get; set; }

		[DbField(FieldFlags.Nullable)]
		public int? CurrentUnitId { get; set; }

		/// <summary>Sets the password: only its hash is kept.</summary>
		public string Password {
			set => PasswordHash = HashPassword(value);
		}

		public string TypeName => GetType().FullName;

		public static T Get(string loginName) => Get(u => u.LoginName == loginName);

		#region Hashing

		public static string HashPassword(string password) {
			byte[] text = Encoding.UTF8.GetBytes(password ?? "");
			if (UseSimpleHashing)
				return Convert.ToHexString(SHA256.HashData(text));
			byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
			byte[] hash = Rfc2898DeriveBytes.Pbkdf2(text, salt, Iterations, HashAlgorithmName.SHA256, HashSize);
			return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(hash);
		}

		/// <summary>Checks a password against a stored hash of either kind.</summary>
		public static bool VerifyPassword(string password, string passwordHash) {
			if (string.IsNullOrEmpty(passwordHash))
				return false;
			byte[] text = Encoding.UTF8.GetBytes(password ?? "");
			int sep = passwordHash.IndexOf(':');
			if (sep < 0)
				return string.Equals(Convert.ToHexString(SHA256.HashData(text)), passwordHash, StringComparison.OrdinalIgnoreCase);
			byte[] salt = Convert.FromBase64String(passwordHash.Substring(0, sep));
			byte[] stored = Convert.FromBase64String(passwordHash.Substring(sep + 1));
			return CryptographicOperations.FixedTimeEquals(stored, Rfc2898DeriveBytes.Pbkdf2(text, salt, Iterations, HashAlgorithmName.SHA256, stored.Length));
		}

		public bool IsPasswordMatch(string password) => VerifyPassword(password, PasswordHash);

		#endregion

		#region Roles and rights

		public DbSet<UserRole> UserRoles => _userRoles ?? (_userRoles = IsNew ? new DbSet<UserRole>() : DbObject<UserRole>.Where(ur => ur.UserId == Id).Load());

		/// <summary>The user's own permission entries, which replace what the roles give.</summary>
		public DbSet<RolePermission> UserRolePermissions => _userRolePermissions ??
			(_userRolePermissions = IsNew ? new DbSet<RolePermission>() : DbObject<RolePermission>.Where(rp => rp.UserId == Id).Load());

		public IEnumerable<Role> Roles => UserRoles.Select(ur => ur.Role).Where(r => r != null && !r.IsUnit);

		public IEnumerable<Role> Units => UserRoles.Select(ur => ur.Role).Where(r => r != null && r.IsUnit);

		public Role CurrentUnit {
			get => _currentUnit ?? (_currentUnit = DbObject<Role>.Get(CurrentUnitId));
			set {
				_currentUnit = value;
				CurrentUnitId = value?.Id;
			}
		}

		public bool IsInSystemRole => UserRoles.Any(ur => ur.Role != null && ur.Role.IsSystem);

		public int GetRolePriority(Role role) => UserRoles.FirstOrDefault(ur => ur.RoleId == role?.Id)?.Priority ?? 0;

		/// <summary>Rights per permission id: the roles' rights or-ed together, a user's own entry replacing them.</summary>
		public IDictionary<int, AccessRights> Permissions {
			get {
				if (_permissions != null)
					return _permissions;
				var permissions = new Dictionary<int, AccessRights>();
				foreach (RolePermission rp in UserRoles.Where(ur => ur.Role != null).SelectMany(ur => ur.Role.Permissions))
					permissions[rp.Permission] = (permissions.TryGetValue(rp.Permission, out AccessRights r) ? r : AccessRights.Forbidden) | rp.Rights;
				foreach (RolePermission rp in UserRolePermissions)
					permissions[rp.Permission] = rp.Rights;
				return _permissions = permissions;
			}
		}

		/// <summary>Reads the rights again from the roles and entries.</summary>
		public void UpdatePermissions() {
			_permissions = null;
		}

		public bool HasAccess(int permission, AccessRights rights) {
			return IsInSystemRole || rights == AccessRights.Forbidden || Permissions.TryGetValue(permission, out AccessRights have) && (have & rights) == rights;
		}

		public bool HasAccess(Enum permission, AccessRights rights) => HasAccess(Convert.ToInt32(permission), rights);

		/// <summary>A template with no permission (int.MinValue) or none defined for this user's roles is open to all.</summary>
		public bool HasTemplateAccess(int permission, AccessRights rights) {
			return permission == int.MinValue || !Permissions.ContainsKey(permission) || HasAccess(permission, rights);
		}

		#endregion

		#region Log on and off

		/// <summary>The login of the Windows account running the program, the one an empty login logs on as (the integrated user).</summary>
		public static string IntegratedLoginName => Environment.UserDomainName + "\\" + Environment.UserName;

		/// <summary>Whether the user may log on with the typed login (empty for the integrated user) and password.</summary>
		protected virtual bool CanLogOn(string loginName, string password) => IsPasswordMatch(password);

		/// <summary>Checks the login (the integrated user's when empty) and password; on success the user is logged (Data holds it), with a session row when sessions are used.</summary>
		public Result LogOn(string loginName, string password, bool createSession = true) {
			var result = new Result();
			T user = Get(string.IsNullOrEmpty(loginName) ? IntegratedLoginName : loginName);
			if (user == null || !user.CanLogOn(loginName, password))
				return result.AddError("Login", Strings.WrongLoginOrPassword);
			result.Data = user;
			return result.Append(createSession && AuthenticationModule.UseSessions ? Session.Create(user) : Session.LogIn(user));
		}

		public Result CreateSession() => Session.Create(this);

		public void LogOut() {
			Session.Drop();
		}

		#endregion

		public new Result Reload(bool forceReload) => base.Reload(forceReload);

		public override void Clear() {
			base.Clear();
			_userRoles = null;
			_userRolePermissions = null;
			_permissions = null;
			_currentUnit = null;
		}

		/// <summary>Saves the loaded role links and own permission entries with the user's id, deleting those removed.</summary>
		protected override void OnAfterSave(Result result) {
			base.OnAfterSave(result);
			if (_userRoles != null) {
				foreach (UserRole removed in DbObject<UserRole>.Where(ur => ur.UserId == Id).Load().Where(ur => _userRoles.All(x => x.Id != ur.Id)))
					result.Append(removed.Delete());
				foreach (UserRole ur in _userRoles) {
					ur.UserId = Id;
					result.Append(ur.Save());
				}
			}
			if (_userRolePermissions != null) {
				foreach (RolePermission removed in DbObject<RolePermission>.Where(rp => rp.UserId == Id).Load().Where(rp => _userRolePermissions.All(x => x.Id != rp.Id)))
					result.Append(removed.Delete());
				foreach (RolePermission rp in _userRolePermissions) {
					rp.UserId = Id;
					result.Append(rp.Save());
				}
			}
			_permissions = null;
		}

		public override string ToString() => string.IsNullOrWhiteSpace(Name) ? LoginName : Name;
	}
}
