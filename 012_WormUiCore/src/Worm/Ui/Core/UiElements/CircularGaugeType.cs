/*
 * Values of UiGaugeAnalog.CircularGaugeType, stored in template XML by name.
 */
namespace Worm.Ui.Core.UiElements {
	public enum CircularGaugeType {
		Full,
		HalfUp,
		Ring,
		ColorRange
	}
}
