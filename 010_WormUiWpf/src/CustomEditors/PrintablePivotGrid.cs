using DevExpress.Xpf.PivotGrid;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.CustomEditors
{
    /// <summary>
    /// The pivot grid of a pivot control, printable with the report name, parameters and
    /// annotation its template asks for.
    /// </summary>
    public class PrintablePivotGrid : PivotGridControl, IPrintableParamControl
    {
        public UiPivotGridBaseControl UiPivotControl { get; set; }

        public bool PrintReportName => UiPivotControl.UiGrid.PrintReportName;
        public bool PrintParameters => UiPivotControl.UiGrid.PrintParameters;
        public bool PrintColumnsFilters => UiPivotControl.UiGrid.PrintColumnsFilters;
        public bool PrintAnnotation => !string.IsNullOrEmpty(UiPivotControl.UiGrid.PrintAnnotation);
        public string Annotation => UiPivotControl.UiGrid.PrintAnnotation;
        public string ReportNameText => UiPivotControl.PrintReportText;
        public string PrintParametersText => UiPivotControl.PrintParametersText;
        public string PrintColumnsFiltersText => UiPivotControl.PrintColumnsFiltersText;
    }
}
