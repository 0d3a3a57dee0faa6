using System;

namespace Worm.Core {
	/// <summary>Marks a value that may be null (code annotation).</summary>
	[AttributeUsage(AttributeTargets.All)]
	public sealed class CanBeNullAttribute : Attribute {
	}
}
