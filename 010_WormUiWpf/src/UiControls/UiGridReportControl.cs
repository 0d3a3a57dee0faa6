/*
 * Wraps a UiDataGridTableQueryControl as the content of a table report, and most steps are
 * delegated to that inner grid. The constructor builds the content at once. LoadBars,
 * SetUiTemplateProperties and Refresh run the base step and then the same step on the inner grid,
 * so the grid must already be in Content when they are called. The bar manager is taken from the
 * inner grid and cached on its first non-null read.
 */
using System.Windows;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Helpers;
using Worm.Authentication;
using DevExpress.Xpf.Printing;
using DevExpress.XtraReports;
using DevExpress.XtraReports.UI;

namespace Worm.Ui.Wpf.UiControls
{
    public sealed class UiGridReportControl : UiTableReportControl
    {
        #region Constructors

        public UiGridReportControl(UiElement uiGridReport, object dataSource, bool isPreview = false)
            : base(uiGridReport, dataSource, isPreview)
        {
            CreateContent();
        }

        UiBarManager _uiBarManager;
        #endregion

        #region Properties

        public UiGridReport UiGridReport => UiAnalysisReport as UiGridReport;

        public UiDataGridTableQueryControl UiDataGridControl => Content as UiDataGridTableQueryControl;


        /// <summary>
        /// A null result is not cached, so the grid's bar manager is looked up again on each read
        /// until one exists.
        /// </summary>
        public override UiBarManager UiBarManager => _uiBarManager ?? (_uiBarManager = UiDataGridControl?.UiBarManager);
        #endregion

        #region Methods

        public override void CreateContent()
        {
            base.CreateContent();

            Content = CreateUiGridReport();

            LoadBars();
        }

        private UIElement CreateUiGridReport()
        {
            var uiGridReport = UiGridReport;
            // Without a grid report template the content becomes null.
            if (uiGridReport == null) return null;

            // The inner grid shares the report's container, so both work on the same settings.
            uiGridReport.UiDataGrid.Container = uiGridReport.Container;

            // Width and height are taken from the template's size strings.
            Width = WpfProvider.ParseSize(uiGridReport.Width);
            Height = WpfProvider.ParseSize(uiGridReport.Height);

            return new UiDataGridTableQueryControl(uiGridReport, DataContext, IsPreviewMode);
        }

        public override void SetUiTemplateProperties()
        {
            base.SetUiTemplateProperties();
            UiDataGridControl.SetUiTemplateProperties();
        }

        public override void LoadBars()
        {
            base.LoadBars();
            UiDataGridControl.LoadBars();

            // Pre-filters are created only when the grid's container allows them.
            if (UiDataGridControl.UiGridTemplate.Container.AllowPreFilter)
                CreatePreFilters();
        }


        protected override void RefreshData()
        {
            if (UiDataGridControl == null) return;

            // The current DataContext is pushed to the grid, and SetItemSource is then called with
            // null.
            UiDataGridControl.DataContext = DataContext;
            UiDataGridControl.SetItemSource(null);
        }


        public override void Refresh()
        {
            RefreshData();
            // The grid's got-focus handler is invoked directly with null arguments after the data
            // has been refreshed.
            UiDataGridControl?.DataGridGotFocus(null, null);
        }
        #endregion
    }
}
