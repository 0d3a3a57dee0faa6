namespace Worm.Ui.Core.Reports {
	/// <summary>What DataSet.SaveFilters keeps of a report's filters: their state, or also the parameter values given.</summary>
	public enum SaveParamMode {
		Filters,
		WithParameters
	}
}
