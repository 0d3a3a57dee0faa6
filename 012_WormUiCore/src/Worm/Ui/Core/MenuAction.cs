/*
 * Each property setter writes into the wrapped UiAction and raises PropertyChanged. The Holds, Add
 * and Remove overrides work on a grid's Actions list, so MenuBaseAction.UiDataGrid can move the
 * action between grids.
 */
namespace Worm.Ui.Core {
	/// <summary>A menu action that runs a method (Binding) and then refreshes the view as RefreshMode says.</summary>
	public abstract class MenuAction : MenuBaseAction {
		protected MenuAction(MenuActionOwner owner, UiAction action, UiActionType actionType) : base(owner, action) {
			// This overwrites the passed action's type, so MenuControlAction, for example, always
			// sets Default.
			action.ActionType = actionType;
		}

		/// <summary>
		/// This cast holds because the constructor hands base a UiAction.
		/// </summary>
		public UiAction UiAction => (UiAction)Action;

		public string Binding {
			get => UiAction.Binding;
			set {
				UiAction.Binding = value;
				OnPropertyChanged();
			}
		}

		public RefreshMode RefreshMode {
			get => UiAction.RefreshMode;
			set {
				UiAction.RefreshMode = value;
				OnPropertyChanged();
			}
		}

		public bool SoftRefresh {
			get => UiAction.SoftRefresh;
			set {
				UiAction.SoftRefresh = value;
				OnPropertyChanged();
			}
		}

		protected override bool Holds(UiDataGrid grid) => grid.Actions.Contains(UiAction);
		protected override void Add(UiDataGrid grid) => grid.Actions.Add(UiAction);
		protected override void Remove(UiDataGrid grid) => grid.Actions.Remove(UiAction);
	}
}
