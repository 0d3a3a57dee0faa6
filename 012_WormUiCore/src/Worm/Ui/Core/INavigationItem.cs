namespace Worm.Ui.Core {
	/// <summary>An entry of the menu tree: a group or a view item.</summary>
	public interface INavigationItem {
		int Id { get; }
		int? ParentId { get; }
		string Name { get; }
		string TemplateName { get; }
		TemplateType Type { get; }
		int Priority { get; }
		int PermissionId { get; }
	}
}
