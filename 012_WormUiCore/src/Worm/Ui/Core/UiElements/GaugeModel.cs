/*
 * Values of UiGaugeAnalog.GaugeModel; Classic applies when the attribute is unset.
 */
namespace Worm.Ui.Core.UiElements {
	public enum GaugeModel {
		Classic,
		CleanWhite,
		Cosmic,
		IStyle,
		MagicLight,
		Progressive,
		Smart,
		YellowSubmarine
	}
}
