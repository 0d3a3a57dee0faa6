namespace Worm.Features {
	/// <summary>One value of a dictionary, with its symbol (e.g. "Metr", "m").</summary>
	[DbTable("DictionaryItem")]
	public class DictionaryItem : DbObject<DictionaryItem> {
		[DbField(FieldFlags.Indexed)]
		public int DictionaryId { get; set; }

		[DbField("Value", 500)]
		public string ValueText { get; set; }

		[DbField(50)]
		public string Symbol { get; set; }

		public override string ToString() => ValueText;
	}
}
