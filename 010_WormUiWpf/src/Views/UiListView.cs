/*
 * Shows a list view through the shared FillControl path and refreshes its grid by reloading the
 * grid's data set.
 */
using DevExpress.Xpf.Grid;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.Views
{
    public class UiListView : UiView
    {
        public UiListView FillList(object obj, UiContainer container)
        {
            return FillControl<UiListView>(obj, container);
        }

        public override void RefreshGrid(GridControl grid)
        {
            // Only IDbSet sources are refreshed. Any other ItemsSource is left untouched.
            var dbset = grid.ItemsSource as IDbSet;
            if (dbset == null)
                return;

            // Reloads the data set before RefreshData, so the grid redraws from the newly loaded
            // rows.
            dbset.Reload();
            grid.RefreshData();
        }
    }
}
