namespace Worm.Features {
	/// <summary>A mapped object with user-defined features.</summary>
	public interface IFeaturable : IDbObject {
		FeatureSet Features { get; }
	}
}
