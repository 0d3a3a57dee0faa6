namespace Worm.Ui.Core {
	/// <summary>Kinds of rows of the Template table and of navigation entries.</summary>
	public enum TemplateType {
		Uit,
		Group,
		Item,
		Menu,
		ViewMenuItem,
		Form
	}
}
