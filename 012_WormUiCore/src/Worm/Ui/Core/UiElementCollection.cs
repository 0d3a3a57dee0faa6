using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Worm.Ui.Core {
	/// <summary>Items of a container: an added element gets the container as its parent.</summary>
	public class UiElementCollection<T> : Collection<T> where T : UiElement {
		private readonly UiContainer _owner;

		public UiElementCollection(UiContainer owner) {
			_owner = owner;
		}

		public void AddRange(IEnumerable<T> items) {
			foreach (var item in items) Add(item);
		}

		/// <summary>Puts the items in the comparer's order (items it ranks equal keep theirs).</summary>
		public void Sort(IComparer<T> comparer) {
			var sorted = this.OrderBy(i => i, comparer).ToList();
			Items.Clear();
			foreach (var item in sorted) Items.Add(item);
		}

		protected override void InsertItem(int index, T item) {
			if (item != null) item.Container = _owner;
			base.InsertItem(index, item);
		}

		protected override void SetItem(int index, T item) {
			if (item != null) item.Container = _owner;
			base.SetItem(index, item);
		}
	}
}
