namespace Worm.Features {
	/// <summary>One value of a dictionary, with its symbol (e.g. "Metr", "m").</summary>
	[DbTable("DictionaryItem")]
	public class DictionaryItem : DbObject<DictionaryItem> {
		private string _valueText;
		private object _value;
		private bool _valueRead;

		[DbField(FieldFlags.Indexed)]
		public int DictionaryId { get; set; }

		[DbField("Value", 500)]
		public string ValueText {
			get => _valueText;
			set { _valueText = value; _valueRead = false; }
		}

		[DbField(50)]
		public string Symbol { get; set; }

		/// <summary>The value as the dictionary's value type, read once, so a value changed in place is saved.</summary>
		public object Value {
			get {
				if (!_valueRead) {
					_value = Settings.Setting.FromText(_valueText, DbObject<Dictionary>.Get(DictionaryId)?.ValueType ?? typeof(string));
					_valueRead = true;
				}
				return _value;
			}
			set {
				ValueText = Settings.Setting.ToText(value);
				_value = value;
				_valueRead = true;
			}
		}

		protected override void OnBeforeSave(Result result) {
			base.OnBeforeSave(result);
			if (_valueRead && _value != null && !(_value is string))
				_valueText = Settings.Setting.ToText(_value);
		}

		public override string ToString() => ValueText;
	}
}
