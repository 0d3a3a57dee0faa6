/*
 * Extends the DevExpress printable control with annotation, report name, parameter and column
 * filter texts, each paired with a flag that says whether to print it.
 */
using DevExpress.Xpf.Printing;

namespace Worm.Ui.Wpf.UiControls
{
    public interface IPrintableParamControl : IPrintableControl
    {
        string Annotation { get; }

        string ReportNameText { get; }

        string PrintParametersText { get; }

        string PrintColumnsFiltersText { get; }

        bool PrintAnnotation { get; }

        bool PrintReportName { get; }

        bool PrintParameters { get; }

        bool PrintColumnsFilters { get; }
    }
}
