using Worm;

namespace Hydra.Enova {
	/// <summary>A feature value of an Enova row (table Features): Parent is the row of table ParentType.</summary>
	[DbTable("Features", Schema = "")]
	public class NativeFeature : DbObject<NativeFeature> {
		[DbField(100, FieldFlags.Indexed)]
		public string ParentType { get; set; }

		[DbField(FieldFlags.Indexed)]
		public int Parent { get; set; }

		[DbField(100)]
		public string Name { get; set; }

		[DbField("Data", 1000, FieldFlags.Nullable)]
		public string Text { get; set; }

		public object Value {
			get => Text;
			set => Text = value?.ToString();
		}
	}
}
