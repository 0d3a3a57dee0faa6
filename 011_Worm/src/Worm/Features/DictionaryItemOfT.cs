namespace Worm.Features {
	/// <summary>An item of a dictionary whose values are of type T.</summary>
	public class DictionaryItem<T> : DictionaryItem {
		public new T Value {
			get => (T)base.Value;
			set => base.Value = value;
		}
	}
}
