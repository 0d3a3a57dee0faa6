using System;
using System.Collections.Generic;
using System.Linq;

namespace Worm.Ui.Core {
	/// <summary>The view whose menu actions are edited: its object type and grids.</summary>
	public class MenuActionOwner {
		public MenuActionOwner(UiContainer container) {
			Container = container;
		}

		public UiContainer Container { get; }
		public Type Type => Container.ObjectType;
		public IEnumerable<UiDataGrid> UiDataGrids => Container.AllElements.OfType<UiDataGrid>();
	}
}
