using System.Windows.Input;
using DevExpress.Xpf.Reports.UserDesigner;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.UserDesigner;

namespace Worm.Ui.Wpf.Controls
{
    /// <summary>
    /// The report designer working on a copy of the layout in TempFileName: Ctrl+S (Save) writes
    /// the designed layout there and marks the report Saved, which the caller reads back once the
    /// designer closes.
    /// </summary>
    public class UiReportDesigner : ReportDesigner
    {
        public UiReportDesigner()
        {
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, (s, e) => Save()));
        }

        public string TempFileName { get; set; }

        public ReportState ReportState { get; private set; } = ReportState.Opened;

        public void Save()
        {
            if (!(DocumentSource is XtraReport report) || string.IsNullOrEmpty(TempFileName))
                return;
            report.SaveLayout(TempFileName);
            ReportState = ReportState.Saved;
        }
    }
}
