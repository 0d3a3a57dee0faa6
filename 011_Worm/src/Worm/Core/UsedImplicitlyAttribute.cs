using System;

namespace Worm.Core {
	/// <summary>Marks a member reached by reflection or bindings (code annotation).</summary>
	[AttributeUsage(AttributeTargets.All)]
	public sealed class UsedImplicitlyAttribute : Attribute {
	}
}
