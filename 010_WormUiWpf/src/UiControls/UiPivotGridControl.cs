/*
 * Pivot grid of a view; it passes its owning view to the base and builds its content in the
 * constructor.
 */
using Worm.Ui.Core;
using Worm.Ui.Wpf.Views;

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>The pivot grid of a pivot view.</summary>
    public sealed class UiPivotGridControl : UiPivotGridBaseControl
    {
        public UiPivotGridControl(UiPivotGrid uiPivotGrid, object obj, bool isPreview, UiView uiView)
            : base(uiPivotGrid, obj, isPreview, uiView)
        {
            CreateContent();
        }
    }
}
