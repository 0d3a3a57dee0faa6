using Worm.Ui.Core;

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>The pivot grid inside a pivot report; the report loads its bars and template.</summary>
    public sealed class UiPivotGridQueryControl : UiPivotGridBaseControl
    {
        public UiPivotGridQueryControl(UiPivotGrid uiPivotGrid, object obj, bool isPreview)
            : base(uiPivotGrid, obj, isPreview, null)
        {
            CreateContent();
        }
    }
}
