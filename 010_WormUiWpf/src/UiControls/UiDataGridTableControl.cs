using Worm.Ui.Core;
using Worm.Ui.Wpf.Views;

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>The flat data grid of a view or form.</summary>
    public sealed class UiDataGridTableControl : UiDataGridTableBaseControl
    {
        public UiDataGridTableControl(UiDataGrid uiDataGrid, object itemSource, bool isPreview, UiView uiView)
            : base(uiDataGrid, itemSource, isPreview, uiView)
        {
            CreateContent();
        }
    }
}
