using Worm;

namespace Hydra.Core {
	/// <summary>A unit of measure (table Jednostki).</summary>
	[DbTable("Jednostki", Schema = "")]
	public class UnitOfMeasure : DbObject<UnitOfMeasure>, INamedObject {
		[DbField("Kod", 20)]
		public string Shortcut { get; set; }

		public override string ToString() => Shortcut;
	}
}
