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

        /// <summary>As UiDataGridTreeControl: the item source is set before the bars load, since they read the view's data.</summary>
        public override void CreateContent()
        {
            base.CreateContent();
            SetItemSource(DataContext);
            DataGrid.MouseDoubleClick += DataGridMouseDoubleClick;
            DataGrid.KeyDown += DataGridOnKeyDown;
            DataGrid.KeyUp += DataGridKeyUp;
            LoadBars();
        }

        public override void LoadBars()
        {
            CreateEditButtons();
            CreatePreviewButton();
            if (IsFeatureable)
                CreateFeatureButton();
            if (IsAttachable)
                CreateAttachmentButton();
            base.LoadBars();
        }
    }
}
