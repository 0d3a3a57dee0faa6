using DevExpress.Xpf.PivotGrid;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.CustomEditors
{
    /// <summary>The pivot grid of a pivot control, knowing the control that prints and exports it.</summary>
    public class PrintablePivotGrid : PivotGridControl
    {
        public UiPivotGridBaseControl UiPivotControl { get; set; }
    }
}
