/*
 * Base class for menu-action editors whose subclasses supply a refresh-mode combo box and a
 * soft-refresh check box. Once those controls exist, a subclass calls InitCbxRefresh. It fills the
 * combo with the two refresh modes, ties the check box's enabled state to the chosen mode, and
 * binds both editors to properties of the data context.
 */
using System.Collections.Generic;

using DevExpress.Xpf.Editors;

using Worm.Ui.Core;
using Worm.Ui.Wpf.Forms;
using Worm.ExpressionVisitors;
using Worm.Provider;
using Worm.Ui.Wpf;

namespace Worm.Ui.Usability.CustomControls
{
	public abstract class MenuActionControl : MenuActionControlBase
	{
		/// <summary>
		/// Null when the DataContext is not a MenuAction.
		/// </summary>
		public Worm.Ui.Core.MenuAction MenuBaseAction => DataContext as Worm.Ui.Core.MenuAction;
		public abstract ComboBoxEdit CbxRefreshMode { get; }
		public abstract CheckEdit CbSoftRefresh { get; }

		protected void InitCbxRefresh()
		{
			CbxRefreshMode.ItemsSource = new Dictionary<string, RefreshMode>
			                             {
			                             	{"Zaznaczone wiersze", RefreshMode.SelectedRows},
			                             	{"Wszystkie wiersze", RefreshMode.AllRows}
			                             };

			// Only AllRows lets the user choose soft refresh. Any other mode disables the box and
			// forces it checked. Comparing SelectedIndex with the enum value relies on the
			// dictionary listing the modes in the enum's numeric order.
			CbxRefreshMode.SelectedIndexChanged += (se, a) =>
			{
				if (CbxRefreshMode.SelectedIndex == (int) RefreshMode.AllRows)
				{
					CbSoftRefresh.IsEnabled = true;
					return;
				}
				CbSoftRefresh.IsEnabled = false;
				CbSoftRefresh.IsChecked = true;
			};
			CbxRefreshMode.SetBinding(BaseEdit.EditValueProperty, CreateBinding("MenuActionBase.RefreshMode", typeof(MenuActionControl)));
			CbSoftRefresh.SetBinding(CheckEdit.IsCheckedProperty, CreateBinding("MenuActionBase.SoftRefresh", typeof(MenuActionControl)));
		}
	}
}
