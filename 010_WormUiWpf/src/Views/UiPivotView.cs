/*
 * Shows a pivot grid view by filling the control through the shared FillControl path.
 */
using DevExpress.Xpf.PivotGrid;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.Views
{
    public class UiPivotView : UiView
    {
        public UiPivotView FillPivot(object obj, UiContainer container)
        {
            return FillControl<UiPivotView>(obj, container);
        }
    }
}
