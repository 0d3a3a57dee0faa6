namespace Worm.Ui.Core.Reports {
	/// <summary>A value the user gives a report before it runs; the report's SQL reads it as @Binding.</summary>
	public class ParameterFilter : FilterBase {
		public ParameterFilter(UiFilter uiFilter, string operatorName, string arguments) : base(uiFilter, operatorName, arguments) {
		}
	}
}
