using System;
using System.Collections.Generic;
using System.Linq;
using Worm.Authentication;
using Worm.Ui.Core.Templates;

namespace Worm.Ui.Core {
	/// <summary>
	/// A stored view: one container (Content, its XML) of the template Name, named ViewName, saved for
	/// a user, a role, or for everyone (no user, no role: the default view).
	/// </summary>
	[DbTable("UserView")]
	public class UserView : UserTemplateBase<UserView> {
		private static readonly Dictionary<string, UiContainer> ContainerCache = new Dictionary<string, UiContainer>();
		private UiContainer _container;
		private byte[] _content;

		/// <summary>The template (object type) name.</summary>
		[DbField(100, FieldFlags.Indexed)] public string Name { get; set; }
		[DbField(100)] public string ViewName { get; set; }
		[DbField] public UiContainerType Type { get; set; }
		[DbField] public TemplateViewType ViewType { get; set; }
		[DbField(FieldFlags.Nullable)] public int? UserId { get; set; }
		[DbField(FieldFlags.Nullable)] public int? RoleId { get; set; }
		/// <summary>The date the view was made (a synchronised view keeps its file's), not the date of the save.</summary>
		[DbField(FieldFlags.Nullable)] public new DateTime? ModifiedDate { get; set; }

		[DbField(FieldFlags.Clob | FieldFlags.Nullable)]
		public byte[] Content {
			get => _content;
			set { _content = value; _container = null; }
		}

		/// <summary>The container the content holds, read once.</summary>
		public UiContainer Container {
			get => _container ?? (_container = TemplateProvider.DeserializeContainer(Content, Name));
			set => _container = value;
		}

		public bool IsDefault => UserId == null && RoleId == null;

		/// <summary>The user the view is saved for (loaded as UserType), or null.</summary>
		public IUser User {
			get {
				var type = UserType ?? Session.LoggedUser?.GetType();
				return UserId.HasValue && type != null ? UiHelper.GetDbObject(type, UserId.Value) as IUser : null;
			}
		}

		public Role Role => Role.Get(RoleId);

		/// <summary>
		/// The views (of the template, of all templates when null) the logged user sees, most specific
		/// first: the user's own, then those of the user's roles, then the default ones.
		/// </summary>
		public static IEnumerable<UserView> LoadUserViews(string templateName) {
			var user = Session.LoggedUser;
			var roleIds = user?.Roles.Select(r => r.Id).ToList() ?? new List<int>();
			var views = (templateName == null ? All() : Where(uv => uv.Name == templateName)).Load()
				.Where(uv => uv.IsDefault || (user != null && uv.UserId == user.Id) || (uv.UserId == null && uv.RoleId.HasValue && roleIds.Contains(uv.RoleId.Value)));
			return views.OrderBy(uv => uv.UserId.HasValue ? 0 : uv.RoleId.HasValue ? 1 : 2).ToList();
		}

		/// <summary>Forms are shown for one object; the other containers list objects.</summary>
		public static TemplateViewType GetViewType(UiContainer container) {
			switch (container.ContainerType) {
				case UiContainerType.Wizard:
				case UiContainerType.Panel:
				case UiContainerType.Tab:
				case UiContainerType.TabItem:
				case UiContainerType.DynamicTabItem:
					return TemplateViewType.FormView;
				case UiContainerType.Integrated:
				case UiContainerType.DomainLogic:
					return TemplateViewType.Custom;
				default:
					return TemplateViewType.ListView;
			}
		}

		/// <summary>An unsaved default view holding the container.</summary>
		public static UserView Create(UiContainer container, string templateName) {
			return new UserView {
				Name = templateName, ViewName = container.Name, ViewType = GetViewType(container),
				Content = TemplateProvider.SerializeContainer(container)
			};
		}

		/// <summary>Saves the container as the default view of the template (replacing one of the same view name).</summary>
		public static Result Save(UiContainer container, string templateName, DateTime? modifiedDate, Result result) {
			var view = GetOrCreate(null, null, container.Name, templateName);
			view.Content = TemplateProvider.SerializeContainer(container);
			view.ViewType = GetViewType(container);
			view.ModifiedDate = modifiedDate;
			result.Append(view.Save());
			ClearCache();
			return result;
		}

		public static byte[] GetTemplateBytes(UiTemplate template) => TemplateProvider.SerializeTemplate(template);

		/// <summary>The view of the user or role (both null: the default view), or a new unsaved one.</summary>
		public static UserView GetOrCreate(int? userId, int? roleId, string viewName, string templateName) {
			return Where(uv => uv.Name == templateName && uv.ViewName == viewName && uv.UserId == userId && uv.RoleId == roleId).Get()
				?? new UserView { Name = templateName, ViewName = viewName, UserId = userId, RoleId = roleId };
		}

		public static UserView GetUserTemplate(int userId, string viewName, string templateName) =>
			Where(uv => uv.Name == templateName && uv.ViewName == viewName && uv.UserId == userId).Get();

		public static UserView GetRoleTemplate(int roleId, string viewName, string templateName) =>
			Where(uv => uv.Name == templateName && uv.ViewName == viewName && uv.RoleId == roleId && uv.UserId == null).Get();

		/// <summary>The names of the templates that have any view in the database.</summary>
		public static IEnumerable<string> GetNames() => All().GetVector(uv => uv.Name).Distinct();

		/// <summary>Every view of the template: default, per user and per role.</summary>
		public static DbSet<UserView> LoadAll(string templateName) => Where(uv => uv.Name == templateName).Load();

		public static IEnumerable<UserView> Load(string templateName, TemplateViewType viewType) =>
			Where(uv => uv.Name == templateName && uv.ViewType == viewType).Load();

		public static DbSet<UserView> LoadDefaultsViews() => Where(uv => uv.UserId == null && uv.RoleId == null).Load();

		/// <summary>The default views of the template, and the resource ones for view names the database lacks.</summary>
		private static IEnumerable<UiContainer> DefaultContainers(string templateName) =>
			WithResource(templateName, Where(uv => uv.Name == templateName && uv.UserId == null && uv.RoleId == null).Load()
				.Select(uv => uv.Container).Where(c => c != null).ToList());

		/// <summary>The views of the template the logged user sees, one a view name (LoadUserViews' first), then the resource ones for view names the database lacks.</summary>
		private static IEnumerable<UiContainer> UserContainers(string templateName) =>
			WithResource(templateName, LoadUserViews(templateName).GroupBy(uv => uv.ViewName)
				.Select(g => g.First().Container).Where(c => c != null).ToList());

		private static IEnumerable<UiContainer> WithResource(string templateName, List<UiContainer> stored) {
			var resource = ResourceTemplateProvider.Instance.GetTemplate(templateName, new Result());
			return resource == null ? stored : stored.Concat(resource.Containers.Where(rc => stored.All(c => c.Name != rc.Name)));
		}

		/// <summary>The view of the template to show the logged user: its own, else its roles', else the default one, else the resource one.</summary>
		public static UiContainer GetContainter(string templateName, string viewName) {
			var key = Session.LoggedUser?.Id + "/" + templateName + "/" + viewName;
			lock (ContainerCache)
				if (ContainerCache.TryGetValue(key, out var cached)) return cached;
			var containers = UserContainers(templateName).ToList();
			var container = string.IsNullOrEmpty(viewName)
				? containers.FirstOrDefault(c => GetViewType(c) == TemplateViewType.ListView)
				: containers.FirstOrDefault(c => c.Name == viewName);
			if (container != null)
				lock (ContainerCache) ContainerCache[key] = container;
			return container;
		}

		/// <summary>A view saved or deleted is read again by the lookups.</summary>
		protected override void OnAfterSave(Result result) {
			base.OnAfterSave(result);
			lock (ContainerCache) ContainerCache.Clear();
		}

		protected override void OnAfterDelete(Result result) {
			base.OnAfterDelete(result);
			lock (ContainerCache) ContainerCache.Clear();
		}

		public static void ClearCache() {
			lock (ContainerCache) ContainerCache.Clear();
			TemplateProvider.CurrentProvider.ClearTemplateCache();
		}

		public static IEnumerable<UiContainer> LoadDefaultForms(string templateName) =>
			DefaultContainers(templateName).Where(c => GetViewType(c) == TemplateViewType.FormView);

		private static IEnumerable<UiContainer> LoadUserForms(string templateName) =>
			UserContainers(templateName).Where(c => GetViewType(c) == TemplateViewType.FormView);

		/// <summary>The form of the type the logged user sees: the named one, else its main form, else its first form.</summary>
		public static UiContainer GetForm(Type type, string formName, bool isPreview) {
			var forms = LoadUserForms(type.Name).Where(f => f.IsPreview == isPreview || formName != null).ToList();
			return formName != null
				? forms.FirstOrDefault(f => f.Name == formName)
				: forms.FirstOrDefault(f => f.IsMainForm) ?? forms.FirstOrDefault();
		}

		public static UiContainer GetUserForm(string templateName, int userId, string formName) =>
			Where(uv => uv.Name == templateName && uv.UserId == userId && uv.ViewType == TemplateViewType.FormView).Load()
				.Select(uv => uv.Container).FirstOrDefault(c => formName == null ? c.IsMainForm : c.Name == formName);

		public static UiContainer GetRoleForm(string templateName, int roleId, string formName) =>
			Where(uv => uv.Name == templateName && uv.RoleId == roleId && uv.UserId == null && uv.ViewType == TemplateViewType.FormView).Load()
				.Select(uv => uv.Container).FirstOrDefault(c => formName == null ? c.IsMainForm : c.Name == formName);

		/// <summary>The forms of the type that a grid can show beside itself.</summary>
		public static UiContainer[] LoadPreviews(Type type) => LoadUserForms(type.Name).Where(f => f.IsPreview).ToArray();

		/// <summary>The lookup list of the type, else its list view.</summary>
		public static UiContainer GetLookupOrList(Type type) {
			var lists = UserContainers(type.Name).Where(c => GetViewType(c) == TemplateViewType.ListView).ToList();
			return lists.FirstOrDefault(c => c.ContainerType == UiContainerType.List) ?? lists.FirstOrDefault();
		}
	}
}
