using System.Windows;
using DevExpress.Xpf.Grid;

namespace Worm.Ui.Wpf.UiControls
{
    public static class MasterDetailHelper
    {
        /// <summary>Shows the detail template under each row of the view's grid.</summary>
        public static void SetDetail(DependencyObject view, DataTemplate detailTemplate)
        {
            var grid = (view as DataViewBase)?.DataControl as GridControl;
            if (grid != null)
                grid.DetailDescriptor = detailTemplate == null ? null : new ContentDetailDescriptor { ContentTemplate = detailTemplate };
        }
    }
}
