/*
 * WPF control listing one permission row per non-unit role for the NavigationItem in its
 * DataContext. On Loaded it registers a save action that saves every loaded role, binds the rows,
 * and wires the grid's refresh action to the Refresh event and its reset action to rebuild the
 * rows.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Worm.Authentication;
using Worm.Ui.Core;
using System.Collections.Generic;

namespace Worm.Ui.Usability
{
	public partial class MenuRolePermission : UserControl, ICustomControl
	{
		private DbSet<Role> _roles;

        private DbSet<Role> Roles
		{
			get
			{
				// Roles are loaded once and cached, so rebuilt rows share the same Role instances
				// and edits stay on them until saved.
				return _roles ?? (_roles = DbObject<Role>.Where(r => !r.IsUnit).Load());
			}
		}

		public MenuRolePermission()
		{
			InitializeComponent();
			Loaded += OnLoaded;
		}

		public NavigationItem NavigationItem { get { return DataContext as NavigationItem; } }

		private List<MenuRolePermissionItem> GetTemplatePermissions()
		{
			return Roles.Select(role => new MenuRolePermissionItem(role, NavigationItem)).ToList();
		}

		private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			// DataContext must already be a NavigationItem here; otherwise NavigationItem is null
			// and this call throws.
			NavigationItem.SetSaveCustomAction(() => Roles.ForEach(r => r.Save()));
			menuPerm.ItemsSource = GetTemplatePermissions();
			menuPerm.RefreshAction = OnRefresh;
			menuPerm.SetItemsourceAction = () =>
				{
			menuPerm.ItemsSource = GetTemplatePermissions(); };
		}

		public void Connect(object obj, UiCustomControl uiCustomControl)
		{
		}

		public event UiCustomControlEventArgs Refresh;

		public void OnRefresh()
		{
			var handler = Refresh;
			if (handler != null)
				handler();
		}

		public string Caption { get { return null; } }

        public bool IsReadOnly
	    {
		    // Read-only is the inverse of mainGrid.IsEnabled.
		    get { return !mainGrid.IsEnabled; }
            set { mainGrid.IsEnabled = !value; }
	    }
    }
}
