using System.Linq;

namespace Worm.Ui.Core {
	/// <summary>A choice of several values, e.g. In(1,2,3).</summary>
	public class InFilterBase : FilterBase {
		public InFilterBase(UiFilter uiFilter, string operatorName, string arguments) : base(uiFilter, operatorName, arguments) {
		}

		public object[] GetValues() => Arguments.Select(Convert).ToArray();
	}
}
