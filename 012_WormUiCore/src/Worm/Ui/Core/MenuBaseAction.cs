using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Worm.Ui.Core {
	/// <summary>
	/// A menu or toolbar action of a view as the action editors change it: where it is shown and,
	/// for a list, the grid that holds it.
	/// </summary>
	public abstract class MenuBaseAction : INotifyPropertyChanged {
		protected MenuBaseAction(MenuActionOwner owner, UiActionBase action) {
			Owner = owner;
			Action = action;
		}

		public MenuActionOwner Owner { get; }
		public UiActionBase Action { get; }
		public bool IsListAction => Owner.Container.IsList;

		public UiButtonPlace Place {
			get => Action.Place;
			set {
				Action.Place = value;
				OnPropertyChanged();
			}
		}

		/// <summary>The grid holding the action; setting it moves the action to that grid.</summary>
		public UiDataGrid UiDataGrid {
			get => Owner.UiDataGrids.FirstOrDefault(Holds);
			set {
				foreach (var grid in Owner.UiDataGrids.Where(Holds).ToList())
					Remove(grid);
				if (value != null)
					Add(value);
				OnPropertyChanged();
			}
		}

		protected abstract bool Holds(UiDataGrid grid);
		protected abstract void Add(UiDataGrid grid);
		protected abstract void Remove(UiDataGrid grid);

		public event PropertyChangedEventHandler PropertyChanged;

		public void OnPropertyChanged([CallerMemberName] string propertyName = null) {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
