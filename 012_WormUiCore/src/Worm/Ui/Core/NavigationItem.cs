using System;
using System.Collections.Generic;
using System.Linq;

namespace Worm.Ui.Core {
	/// <summary>A menu entry opening the view ViewName of the template TemplateName.</summary>
	[DbTable("NavigationItem")]
	public class NavigationItem : DbObject<NavigationItem>, INavigationItem {
		private NavigationGroup _group;
		private Action _saveCustomAction;

		[DbField(200)] public string Name { get; set; }
		[DbField(100)] public string TemplateName { get; set; }
		[DbField(100)] public string ViewName { get; set; }
		/// <summary>The group; null for an item of a user's own list.</summary>
		[DbField(FieldFlags.Nullable | FieldFlags.Indexed)] public int? ParentId { get; set; }
		[DbField(FieldFlags.Nullable)] public int? UserId { get; set; }
		[DbField] public int Priority { get; set; }

		public TemplateType Type => TemplateType.Item;
		public int PermissionId => (TemplateName + "." + ViewName).GetUniquePermitionId();

		public NavigationGroup Group {
			get => _group ?? (_group = NavigationGroup.Get(ParentId));
			set { _group = value; ParentId = value?.Id; }
		}

		private UserView _userView;

		/// <summary>The default view the item opens (read once; set null to read it again).</summary>
		public UserView UserView {
			get => _userView ?? (_userView = UserView.Where(uv => uv.ViewName == ViewName && uv.UserId == null && uv.RoleId == null).Get());
			set => _userView = value;
		}

		/// <summary>Every stored view of the item's view name (default, per user, per role).</summary>
		public IEnumerable<UserView> UserViews => UserView.Where(uv => uv.ViewName == ViewName).Load();

		public void SetName(string name) {
			Name = name;
			Save();
		}

		/// <summary>Work done after the item is saved (e.g. saving the roles or users its rights live on); every action registered runs.</summary>
		public void SetSaveCustomAction(Action action) => _saveCustomAction += action;

		public override Result Save() {
			var result = base.Save();
			if (result.Succeed) _saveCustomAction?.Invoke();
			return result;
		}

		/// <summary>
		/// A saved item of the group (created when missing) opening the container's view; the view is saved as the
		/// default one of its object when none of its name exists, and an item already opening it is returned as it is.
		/// </summary>
		public static NavigationItem Create(UiContainer container, string groupName) {
			if (UserView.GetOrCreate(null, null, container.Name, container.ObjectName).IsNew)
				Factory.OnTrace(UserView.Save(container, container.ObjectName, DateTime.Now, new Result()));
			var existing = Where(ni => ni.ViewName == container.Name).Get();
			if (existing != null) return existing;
			var group = NavigationGroup.GetOrCreate(groupName);
			if (group.IsNew) group.Save();
			var item = new NavigationItem {
				Name = container.Text, TemplateName = container.ObjectName, ViewName = container.Name,
				Group = group, Priority = group.Children.Count()
			};
			item.Save();
			NavigationGroup.ClearCache();
			return item;
		}

		public static void ClearCache() => NavigationGroup.ClearCache();
	}
}
