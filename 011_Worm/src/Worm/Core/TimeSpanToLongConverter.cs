/*
 * Stores TimeSpan values as their tick count and reads them back.
 */
using System;

namespace Worm.Core {
	/// <summary>Stores a TimeSpan as its ticks.</summary>
	public sealed class TimeSpanToLongConverter : IValueConverter {
		public static readonly TimeSpanToLongConverter Instance = new TimeSpanToLongConverter();

		public object ToDb(object value) {
			return value is TimeSpan ts ? ts.Ticks : value;
		}

		public object FromDb(object value) {
			// Null or DBNull reads as null; 600000000 ticks reads back as one minute.
			return value == null || value is DBNull ? null : (object)new TimeSpan(Convert.ToInt64(value));
		}
	}
}
