using System.Collections.Generic;
using System.Linq;

namespace Worm.Ui.Core {
	/// <summary>A group of the navigation menu, holding view items.</summary>
	[DbTable("NavigationGroup")]
	public class NavigationGroup : DbObject<NavigationGroup>, INavigationItem {
		public const string SystemGroupName = "Systemowe";
		private static List<NavigationGroup> _groups;

		public static class Types {
			public const TemplateType Group = TemplateType.Group;
		}

		[DbField(100, FieldFlags.Unique)] public string Name { get; set; }
		[DbField] public int Priority { get; set; }
		[DbField] public TemplateType Type { get; set; } = TemplateType.Group;

		public int? ParentId => null;
		public string TemplateName => null;
		public int PermissionId => ("NavigationGroup." + Name).GetUniquePermitionId();

		private DbSet<NavigationItem> _children;

		/// <summary>The group's items in menu order (read once); an item added here joins the group.</summary>
		public DbSet<NavigationItem> Children => _children ?? (_children = (IsNew ? new DbSet<NavigationItem>() : NavigationItem.Where(ni => ni.ParentId == Id).OrderBy(ni => ni.Priority).Load())
			.OnAdd(ni => { ni.Group = this; ni.Priority = _children.Count - 1; }));

		/// <summary>Every group in menu order, read once until ClearCache.</summary>
		public static List<NavigationGroup> Load() => _groups ?? (_groups = All().OrderBy(g => g.Priority).Load().ToList());

		public static IEnumerable<NavigationGroup> LoadWithoutSystem() => Load().Where(g => g.Name != SystemGroupName);

		public static NavigationGroup Get(string name) => Where(g => g.Name == name).Get();

		public static NavigationGroup GetOrCreate(string name) => Get(name) ?? new NavigationGroup { Name = name, Priority = Load().Count };

		public static void ClearCache() => _groups = null;
	}
}
