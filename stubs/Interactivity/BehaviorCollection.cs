// Stand-in for System.Windows.Interactivity behaviours (not served): only the members this project uses.
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity {
	public sealed class BehaviorCollection : Collection<Behavior> {
		private readonly DependencyObject _owner;

		internal BehaviorCollection(DependencyObject owner) {
			_owner = owner;
		}

		protected override void InsertItem(int index, Behavior item) {
			item.Attach(_owner);
			base.InsertItem(index, item);
		}

		protected override void SetItem(int index, Behavior item) {
			var old = this[index];
			if (old != item) {
				item.Attach(_owner);
				old.Detach();
			}
			base.SetItem(index, item);
		}

		protected override void RemoveItem(int index) {
			this[index].Detach();
			base.RemoveItem(index);
		}

		protected override void ClearItems() {
			foreach (var behavior in this)
				behavior.Detach();
			base.ClearItems();
		}
	}
}
