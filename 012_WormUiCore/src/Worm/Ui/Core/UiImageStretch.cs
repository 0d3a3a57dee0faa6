/*
 * Image stretch modes; None is zero, so it is the default value.
 */
namespace Worm.Ui.Core {
	public enum UiImageStretch {
		None,
		Fill,
		Uniform,
		UniformToFill
	}
}
