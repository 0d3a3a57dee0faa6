using Worm;

namespace Hydra.Enova {
	/// <summary>A named configuration value of the company, e.g. Nazwa, NIP (table CfgAttributes).</summary>
	[DbTable("CfgAttributes", Schema = "")]
	public class ConfigAttribute : DbObject<ConfigAttribute> {
		[DbField(100, FieldFlags.Indexed)]
		public string Name { get; set; }

		[DbField(1000, FieldFlags.Nullable)]
		public string ValueText { get; set; }
	}
}
