using System;

namespace Worm.Core {
	/// <summary>Marks the method that raises PropertyChanged (code annotation).</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute {
	}
}
