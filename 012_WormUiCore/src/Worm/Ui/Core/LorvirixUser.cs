using System.Collections.Generic;
using System.Linq;
using Worm.Authentication;

namespace Worm.Ui.Core {
	/// <summary>The program's user table: UserBase with a PIN, an integrated login and the ERP operator's columns.</summary>
	public abstract class LorvirixUser<T> : UserBase<T>, ILorvirixUser where T : LorvirixUser<T>, new() {
		public const string MasterLogin = "admin";
		public const string MasterRoleName = "Administratorzy";

		[DbField]
		public bool IsIntegrated { get; set; }

		[DbField(200)]
		public string PinHash { get; set; }

		[DbField(FieldFlags.Nullable)]
		public int? OperatorId { get; set; }

		[DbField(500)]
		public string EncryptedOperatorPassword { get; set; }

		[DbField]
		public bool IsOperatorIntegrated { get; set; }

		/// <summary>Sets the PIN: only its hash is kept.</summary>
		public string Pin {
			set => PinHash = HashPassword(value);
		}

		public bool IsPinMatch(string pin) => VerifyPassword(pin, PinHash);

		/// <summary>An integrated user logs on by its Windows account, with no login typed and no password.</summary>
		protected override bool CanLogOn(string loginName, string password) => IsIntegrated && string.IsNullOrEmpty(loginName) || base.CanLogOn(loginName, password);

		public IEnumerable<ILorvirixUser> LoadAll() => All().Load().Cast<ILorvirixUser>();

		/// <summary>Creates the "admin" user (password "admin") in the system role when no such login exists; true when it was created.</summary>
		public static bool GetOrCreateMasterUser(Result result) {
			if (Get(MasterLogin) != null)
				return false;
			var role = DbObject<Role>.Get(r => r.IsSystem) ?? new Role { Name = MasterRoleName, IsSystem = true };
			if (role.IsNew) {
				var saved = role.Save();
				result.Append(saved);
				if (saved.Fail)
					return false;
			}
			var user = new T { LoginName = MasterLogin, Name = MasterLogin, Password = MasterLogin };
			user.UserRoles.Add(new UserRole { Role = role });
			var userSaved = user.Save();
			result.Append(userSaved);
			return userSaved.Succeed;
		}
	}
}
