namespace Worm.Ui.Core {
	/// <summary>The time unit of one column of a scheduler's scale.</summary>
	public enum UiSchedulerScaleType {
		Hour,
		Day,
		Week,
		Month,
		Year
	}
}
