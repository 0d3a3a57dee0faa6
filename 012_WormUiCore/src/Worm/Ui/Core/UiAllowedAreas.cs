using System;

namespace Worm.Ui.Core {
	/// <summary>The areas of a pivot grid a field may be placed in (the pivot grid's own values).</summary>
	[Flags]
	public enum UiAllowedAreas {
		RowArea = 1,
		ColumnArea = 2,
		FilterArea = 4,
		DataArea = 8,
		All = RowArea | ColumnArea | FilterArea | DataArea
	}
}
