/*
 * Kinds of template view: list, form, data form, designer or custom.
 */
namespace Worm.Ui.Core {
	public enum TemplateViewType {
		ListView,
		FormView,
		DataForm,
		Designer,
		Custom
	}
}
