/*
 * Hosts a pivot-grid query control inside a table report control. The constructor builds the
 * content: it sizes this control from the report's width and height, puts a new
 * UiPivotGridQueryControl in Content, loads bars and copies chart visibility from the grid
 * template. Most later overrides forward to that inner control, including template properties,
 * bars, the bar manager and data refresh. A refresh pushes this control's DataContext down to the
 * inner grid before the grid rebinds its item source.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.LayoutControl;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.UiControls
{
    public sealed class UiPivotReportControl : UiTableReportControl
    {
        #region Properties

        public UiPivotReport UiPivotReport => UiAnalysisReport as UiPivotReport;

        public UiPivotGridQueryControl UiPivotGridControl => Content as UiPivotGridQueryControl;

        private UiBarManager _uiBarManager;
        /// <summary>
        /// The manager is cached on the first read that finds a grid control; while Content holds
        /// no grid control nothing is cached, so a later read tries again.
        /// </summary>
        public override UiBarManager UiBarManager => _uiBarManager ?? (_uiBarManager = UiPivotGridControl?.UiBarManager);



        #endregion Properties

        #region Constructors

        public UiPivotReportControl(UiElement uiPivotReport, object dataSource, bool isPreview)
            : base(uiPivotReport, dataSource, isPreview)
        {
            CreateContent();
        }

        #endregion Constructors

        public override void CreateContent()
        {
            base.CreateContent();
            Content = CreateUiPivotReport();
            LoadBars();
            // Runs after LoadBars, so chart visibility is applied to a grid whose bars already
            // exist.
            UiPivotGridControl.ChartVisible = UiPivotGridControl.UiPivotGridTemplate.Chart.Visible;
        }

        private UIElement CreateUiPivotReport()
        {
            var uiPivotReport = UiPivotReport;
            if (uiPivotReport != null)
            {
                // The grid model gets the report's container before the grid control is built from
                // it.
                uiPivotReport.UiPivotGrid.Container = uiPivotReport.Container;
                Width = WpfProvider.ParseSize(uiPivotReport.Width);
                Height = WpfProvider.ParseSize(uiPivotReport.Height);
                var ctrl = new UiPivotGridQueryControl(uiPivotReport.UiPivotGrid, DataContext, IsPreviewMode);
                return ctrl;
            }
            return null;
        }
        public override void SetUiTemplateProperties()
        {
            base.SetUiTemplateProperties();
            UiPivotGridControl.SetUiTemplateProperties();
        }
        public override void LoadBars()
        {
            base.LoadBars();
            UiPivotGridControl.LoadBars();
            // Pre-filters are added only when the grid template's container allows them, after the
            // grid's own bars are loaded.
            if (UiPivotGridControl.UiPivotGridTemplate.Container.AllowPreFilter)
            {
                CreatePreFilters();
            }
        }
        protected override void RefreshData()
        {
            // Refresh may run when Content holds no grid control; nothing happens then.
            if (UiPivotGridControl == null) return;
            UiPivotGridControl.DataContext = DataContext;
            UiPivotGridControl.SetItemSource();
        }
        public override void Refresh()
        {
            RefreshData();
        }
        public override UiBarManager GetBarManager()
        {
            return UiPivotGridControl.GetBarManager();
        }
    }
}
