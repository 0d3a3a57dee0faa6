using Worm;

namespace Hydra.Enova {
	/// <summary>A feature defined for the rows of a table (table FeatureDefs).</summary>
	[DbTable("FeatureDefs", Schema = "")]
	public class NativeFeatureDef : DbObject<NativeFeatureDef> {
		[DbField(100, FieldFlags.Indexed)]
		public string TableName { get; set; }

		[DbField(100)]
		public string Name { get; set; }
	}
}
