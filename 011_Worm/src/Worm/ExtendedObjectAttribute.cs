using System;

namespace Worm {
	/// <summary>Marks an IExtendedObject class as extending the objects of the type (and its subtypes).</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ExtendedObjectAttribute : Attribute {
		public Type ExtendedType { get; }

		public ExtendedObjectAttribute(Type extendedType) {
			ExtendedType = extendedType;
		}
	}
}
