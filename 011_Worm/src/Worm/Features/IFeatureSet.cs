using System.Collections.Generic;

namespace Worm.Features {
	/// <summary>A set of features: the definitions it holds a value for.</summary>
	public interface IFeatureSet {
		IEnumerable<IFeatureDef> GetDefinitions();
	}
}
