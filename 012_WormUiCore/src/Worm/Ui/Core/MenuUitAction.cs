using System.IO;

namespace Worm.Ui.Core {
	/// <summary>A menu action opening a template of a Uit container (from a file, the resources or the database).</summary>
	public class MenuUitAction : MenuBaseAction {
		public MenuUitAction(MenuActionOwner owner, UitAction action) : base(owner, action) { }

		public UitAction UitAction => (UitAction)Action;

		public UitActionContext UitActionContext {
			get => UitAction.UitActionContext;
			set {
				UitAction.UitActionContext = value;
				OnPropertyChanged();
			}
		}

		/// <summary>The container's file name without its folder (a resource or template name as it is).</summary>
		public string ShortFileName => UitAction.UitType == UitType.File ? Path.GetFileName(UitAction.FileName) : UitAction.FileName;

		public string UitTemplateName {
			get => UitAction.UitTemplateName;
			set {
				UitAction.UitTemplateName = value;
				OnPropertyChanged();
			}
		}

		protected override bool Holds(UiDataGrid grid) => grid.UitActions.Contains(UitAction);
		protected override void Add(UiDataGrid grid) => grid.UitActions.Add(UitAction);
		protected override void Remove(UiDataGrid grid) => grid.UitActions.Remove(UitAction);
	}
}
