using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Worm.Authentication;

namespace Worm.Ui.Core {
	/// <summary>A view template or a part of it (panel, tab, layout group) holding elements and filters.</summary>
	[XmlRoot("UiContainer")]
	public class UiContainer : UiElement {
		public UiContainer() {
			Items = new UiElementCollection<UiElement>(this);
			Filters = new List<UiFilter>();
			RowDefinitions = new List<RowDefinition>();
			ColumnDefinitions = new List<ColumnDefinition>();
		}

		[XmlAttribute] public UiContainerType ContainerType { get; set; }
		/// <summary>Name of the object type the template shows.</summary>
		[XmlAttribute] public string ObjectName { get; set; }
		[XmlAttribute] public bool AllowPreFilter { get; set; }
		[XmlAttribute] public bool IsMainForm { get; set; }
		[XmlAttribute] public bool IsPreview { get; set; }
		/// <summary>A form of this view is not closed by the Esc key.</summary>
		[XmlAttribute] public bool DoNotCloseOnEsc { get; set; }
		/// <summary>Assembly of the object type when it is not a registered one.</summary>
		[XmlAttribute] public string Assembly { get; set; }
		/// <summary>The menu group the view is listed under.</summary>
		[XmlAttribute] public string Category { get; set; }
		/// <summary>Static property of the object type that gives the objects listed.</summary>
		[XmlAttribute] public string ItemsSource { get; set; }
		/// <summary>Permission id guarding the view; int.MinValue: none.</summary>
		[XmlAttribute] public int Permission { get; set; } = int.MinValue;
		/// <summary>A view of the program's resources, restored before use and not edited.</summary>
		[XmlAttribute] public bool IsInternal { get; set; }
		[XmlAttribute] public bool IsSystem { get; set; }
		/// <summary>A toolbar entry opening the view View of the same template.</summary>
		[XmlAttribute] public bool IsMenu { get; set; }
		[XmlAttribute] public bool IsMenuItem { get; set; }
		[XmlAttribute] public string View { get; set; }

		public bool HasObjectReports => Items.OfType<UiDbObjectReport>().Any();

		public bool IsList => ContainerType == UiContainerType.List || ContainerType == UiContainerType.Workspace;
		public bool IsReport => ContainerType == UiContainerType.Report || ContainerType == UiContainerType.ReportAnalysis
			|| ContainerType == UiContainerType.PrintReport || ContainerType == UiContainerType.WormReport;

		/// <summary>How reading the container went (a broken XML gives an empty container with the error).</summary>
		[XmlIgnore] public Result LoadResult { get; set; } = new Result();

		public Result GetResult() => LoadResult;

		[XmlIgnore] public Type ObjectType => UiHelper.ResolveType(ObjectName, Assembly);

		/// <summary>The template the container is a view of.</summary>
		[XmlIgnore] public UiTemplate UiTemplate => TemplateProvider.CurrentProvider.GetTemplate(ObjectName, LoadResult);

		private bool Can(AccessRights rights) {
			var permission = ObjectType == null ? null : PermissionAttribute.Get(ObjectType);
			return permission == null || Session.LoggedUser == null || Session.LoggedUser.HasAccess(permission.Value, rights);
		}

		public bool CanRead => Can(AccessRights.Read);
		public bool CanCreate => Can(AccessRights.Create);
		public bool CanUpdate => Can(AccessRights.Update);
		public bool CanDelete => Can(AccessRights.Delete);

		public UiElementCollection<UiElement> Items { get; }
		public List<UiFilter> Filters { get; }
		public List<RowDefinition> RowDefinitions { get; }
		public List<ColumnDefinition> ColumnDefinitions { get; }

		/// <summary>Every element below this container, at any depth.</summary>
		public IEnumerable<UiElement> AllElements =>
			Items.SelectMany(i => i is UiContainer c ? new[] { i }.Concat(c.AllElements) : new[] { i });

		/// <summary>Saves the container as the logged user's view of that name (owner: the window asking); errors go to the trace.</summary>
		public bool SaveUserTemplate(string viewName, object owner) {
			var view = UserView.GetOrCreate(Session.LoggedUser?.Id, null, viewName, ObjectName);
			view.Content = TemplateProvider.SerializeContainer(this);
			view.ViewType = UserView.GetViewType(this);
			view.ModifiedDate = DateTime.Now;
			var result = view.Save();
			UserView.ClearCache();
			Factory.OnTrace(result);
			return result.Succeed;
		}

		public T GetElement<T>(string name) where T : UiElement => AllElements.OfType<T>().FirstOrDefault(e => e.Name == name);

		/// <summary>A copy under a new name, saved as a separate view.</summary>
		public UiContainer CopyContainer() {
			var copy = TemplateProvider.DeserializeContainer(TemplateProvider.SerializeContainer(this), ObjectName);
			copy.Name = (Name ?? "View").GetUniqueName();
			return copy;
		}

		/// <summary>The element of that name anywhere in the container, or null.</summary>
		public UiElement FindElement(string name) {
			return AllElements.FirstOrDefault(e => e.Name == name);
		}
	}
}
