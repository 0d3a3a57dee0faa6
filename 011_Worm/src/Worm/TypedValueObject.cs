using System;
using Worm.Settings;

namespace Worm {
	/// <summary>A mapped object holding one value of a type it names, stored as invariant text.</summary>
	public abstract class TypedValueObject<T> : DbObject<T> where T : TypedValueObject<T>, new() {
		[DbField("Value", FieldFlags.Clob)]
		public string ValueText { get; set; }

		public abstract Type ValueType { get; }

		/// <summary>The value as ValueType (the text when the type is unknown).</summary>
		public object Value {
			get => ValueType == null ? ValueText : Setting.FromText(ValueText, ValueType);
			set {
				string text = Setting.ToText(value);
				if (text != ValueText) {
					ValueText = text;
					IsChanged = true;
					OnPropertyChanged();
				}
			}
		}

		public TValue GetValue<TValue>() => (TValue)Setting.FromText(ValueText, typeof(TValue));

		public void StoreValue(object value) => Value = value;

		public object RestoreValue() => Value;
	}
}
