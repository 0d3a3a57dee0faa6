using System;
using System.Reflection;

namespace Worm.Authentication {
	/// <summary>The permission id (an int or an enum value) that guards a class's objects.</summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class PermissionAttribute : Attribute {
		public int Id { get; }

		public PermissionAttribute(object permission) {
			Id = Convert.ToInt32(permission);
		}

		/// <summary>The permission id of the type, or null when it has none.</summary>
		public static int? Get(Type type) => type.GetCustomAttribute<PermissionAttribute>(true)?.Id;
	}
}
