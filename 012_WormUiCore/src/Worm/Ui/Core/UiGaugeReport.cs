using Worm.Ui.Core.UiElements;

namespace Worm.Ui.Core {
	/// <summary>A report shown as a gauge.</summary>
	public class UiGaugeReport : UiAnalysisReport {
		public UiGaugeAnalog UiGauge { get; set; } = new UiGaugeAnalog();
	}
}
