using Worm.Ui.Core;
using Worm.Ui.Wpf.UiControls.UiGauge;

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>The gauge of a gauge report.</summary>
    public sealed class UiGaugeReportControl : UiGaugeGridControlBase
    {
        public UiGaugeReportControl(UiGaugeReport uiGaugeReport, object dataSource, bool isPreview)
            : base(uiGaugeReport.UiGauge, dataSource, isPreview)
        {
            CreateContent();
        }

        /// <summary>A gauge has no column layout: showing a view only reads its values again.</summary>
        protected override void SetDefaultView(UiGridView defaultView)
        {
            Refresh();
        }

        /// <summary>A gauge has no column layout to keep, so no named layout is added.</summary>
        public override bool AddSubView(bool saveFilters, UiGridView uiGridView) => false;
    }
}
