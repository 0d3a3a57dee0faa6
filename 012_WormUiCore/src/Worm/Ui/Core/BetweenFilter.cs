namespace Worm.Ui.Core {
	/// <summary>A range, e.g. Between(1,10); an empty bound leaves that side open.</summary>
	public class BetweenFilter : FilterBase {
		public BetweenFilter(UiFilter uiFilter, string operatorName, string arguments) : base(uiFilter, operatorName, arguments) {
		}

		public string ValueFrom {
			get => Arguments.Length > 0 ? Arguments[0] : "";
			set => Arguments = new[] { value, ValueTo };
		}

		public string ValueTo {
			get => Arguments.Length > 1 ? Arguments[1] : "";
			set => Arguments = new[] { ValueFrom, value };
		}
	}
}
