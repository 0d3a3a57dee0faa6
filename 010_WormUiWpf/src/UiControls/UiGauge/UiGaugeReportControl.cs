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
    }
}
