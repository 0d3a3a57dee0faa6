namespace Worm.Ui.Core {
	/// <summary>A comparison with one value, e.g. Equals(5) or Greater(2024-01-01).</summary>
	public class OneArgumentFilter : FilterBase {
		public OneArgumentFilter(UiFilter uiFilter, string operatorName, string arguments) : base(uiFilter, operatorName, arguments) {
		}

		public object GetValue() => Convert(Arguments.Length > 0 ? Arguments[0] : null);
	}
}
