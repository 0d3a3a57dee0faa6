namespace Worm.Ui.Core {
	/// <summary>A filter given as an SQL condition (UiFilter.FilterQuery); its arguments name the choice shown.</summary>
	public class QueryFilter : FilterBase {
		public QueryFilter(UiFilter uiFilter, string operatorName, string arguments) : base(uiFilter, operatorName, arguments) {
		}

		public string Query => UiFilter.FilterQuery?.Value;
	}
}
