using System.Collections.Generic;
using Worm.Authentication;

namespace Worm.Ui.Core {
	/// <summary>A program user: its own permission entries, password, PIN and the integrated (outside-managed) login.</summary>
	public interface ILorvirixUser : IUser {
		bool IsIntegrated { get; }
		DbSet<RolePermission> UserRolePermissions { get; }
		string Password { set; }
		string Pin { set; }
		bool IsPinMatch(string pin);
		Result Save();
		Result Load(int id);
		IEnumerable<ILorvirixUser> LoadAll();
	}
}
