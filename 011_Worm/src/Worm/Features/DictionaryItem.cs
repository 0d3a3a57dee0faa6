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

		/// <summary>The value as the dictionary's value type.</summary>
		public object Value {
			get => Settings.Setting.FromText(ValueText, DbObject<Dictionary>.Get(DictionaryId)?.ValueType ?? typeof(string));
			set => ValueText = Settings.Setting.ToText(value);
		}

		public override string ToString() => ValueText;
	}
}
