using System;

namespace Worm.Ui.Core {
	/// <summary>A range of days, both ends included.</summary>
	public class DatePeriod {
		public DatePeriod(DateTime dateFrom, DateTime dateTo) {
			DateFrom = dateFrom;
			DateTo = dateTo;
		}

		public DateTime DateFrom { get; }
		public DateTime DateTo { get; }
	}
}
