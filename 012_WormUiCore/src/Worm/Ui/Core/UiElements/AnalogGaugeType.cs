/*
 * Values of UiGaugeAnalog.GaugeType, stored in template XML by name.
 */
namespace Worm.Ui.Core.UiElements {
	public enum AnalogGaugeType {
		Circular,
		Linear
	}
}
