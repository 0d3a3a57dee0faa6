/*
 * Values of UiGaugeAnalog.LabelPostion; Top applies when the attribute is unset.
 */
namespace Worm.Ui.Core.UiElements {
	public enum LabelPostion {
		Top,
		Bootom,
		NearBar,
		InsideBar
	}
}
