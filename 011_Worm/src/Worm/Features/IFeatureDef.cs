using System;

namespace Worm.Features {
	/// <summary>A feature definition as feature sets list it: its shortcut and value type.</summary>
	public interface IFeatureDef {
		string Shortcut { get; }
		Type ValueType { get; }
	}
}
