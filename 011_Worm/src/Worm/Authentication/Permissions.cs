using System.Collections.Generic;

namespace Worm.Authentication {
	/// <summary>The names of the permission ids the modules define, shown by the permission screens.</summary>
	public static class Permissions {
		public const int Processes = 1004;
		public const int Machines = 1017;

		public static PermissionDefinitions Definitions { get; } = new PermissionDefinitions();
	}
}
