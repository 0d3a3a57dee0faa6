namespace Hydra.Core {
	/// <summary>The period in which document numbers run: the whole table, a year, a month or a day.</summary>
	public enum DocumentNumeration {
		Table,
		Yearly,
		Monthly,
		Daily
	}
}
