using System;

namespace Worm.Core {
	/// <summary>A query parameter value with its type (the type stays known when the value is null).</summary>
	public struct TypedValue {
		public Type Type { get; }
		public object Value { get; }

		public TypedValue(Type type, object value) {
			Type = type;
			Value = value;
		}
	}
}
