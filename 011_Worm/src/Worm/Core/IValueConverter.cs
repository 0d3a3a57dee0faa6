namespace Worm.Core {
	/// <summary>Converts a member value to its database value and back.</summary>
	public interface IValueConverter {
		object ToDb(object value);
		object FromDb(object value);
	}
}
