/*
 * Lists the substitute items defined for one item and hands the user's choice back through a
 * callback. Substitutes is loaded on first read and cached. The Apply button and a double-click on
 * the table both go through ApplySubstituteItem. With no Substitute chosen that method does
 * nothing. Otherwise it invokes the callback and closes the dialog with true.
 */
using System;
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Input;
using Lorvirix.Manufacture.Business;
using Worm;
using Worm.Ui.Wpf;

namespace Lorvirix.Manufacture.Forms.BOM
{
	public sealed partial class ChooseSubstituteWindow : UiBaseWindow
	{
		/// <summary>
		/// Caller-supplied action, invoked with the chosen substitute just before the window
		/// closes.
		/// </summary>
		private readonly Action<SubstituteItem> _changeItem;
		private DbSet<SubstituteItem> _substitutes;

		public ChooseSubstituteWindow(Item item, Action<SubstituteItem> changeItem)
		{
			Item = item;
			_changeItem = changeItem;
			InitializeComponent();
		}

		public Item Item { get; }
		public SubstituteItem Substitute { get; set; }

		/// <summary>
		/// Queried on first read only; later reads return the cached set in _substitutes.
		/// </summary>
		public DbSet<SubstituteItem> Substitutes => _substitutes ?? (_substitutes = DbObject<SubstituteItem>.Where(a => a.ItemId == Item.Id).Load());

		private void ApplySubstituteItem()
		{
			// No selection: the callback is not called and the window stays open.
			if (Substitute == null)
				return;

			_changeItem(Substitute);

			DialogResult = true;
			Close();
		}

		private void btnApply_Click(object sender, RoutedEventArgs e)
		{
			ApplySubstituteItem();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}

		private void TableView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Same effect as pressing Apply.
			ApplySubstituteItem();
		}
	}
}
