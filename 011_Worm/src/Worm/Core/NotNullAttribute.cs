using System;

namespace Worm.Core {
	/// <summary>Marks a value that must not be null (code annotation).</summary>
	[AttributeUsage(AttributeTargets.All)]
	public sealed class NotNullAttribute : Attribute {
	}
}
