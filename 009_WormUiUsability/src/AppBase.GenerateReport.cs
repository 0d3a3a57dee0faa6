/*
 * Exports a stored print report from the command line. It finds the named report view's layout and
 * resolves the export type from the output path. It then builds one table per report data set
 * after applying the -a arguments, and finally loads the layout into an XtraReport, binds the
 * tables and matching parameters, and exports it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using Worm.Ui.Core;
using Worm.Ui.Core.Reports;

namespace Worm.Ui.Usability
{
    public partial class AppBase
    {
        /// <summary>
        /// Exports the print report of the stored report view named /r to /o, with the rows of the
        /// report's data sets, whose parameter filters and the report's parameters take the -a
        /// name=value pairs. The file type follows the extension of /o.
        /// </summary>
        private static void GenerateReport()
        {
            var reportName = CommandlineArgs.ReportName;
            // Across every view with that name whose container is a report, the first print report
            // element with a non-empty layout is taken.
            var report = UserView.Where(v => v.ViewName == reportName).Load()
                .Where(v => v.Container?.IsReport == true)
                .SelectMany(v => v.Container.AllElements.OfType<UiBasePrintReport>())
                .FirstOrDefault(r => !string.IsNullOrEmpty(r.LayoutData));
            if (report == null)
                LineArgsHelper.ShowArgsHelp("Błąd: brak wydruku '" + reportName + "'");
            ExportType type;
            try
            {
                // A missing output path is passed as an empty string. A WormException from the
                // export type lookup is reported together with the path and ends the method.
                type = GetExportType(CommandlineArgs.Output ?? "");
            }
            catch (WormException ex)
            {
                LineArgsHelper.ShowArgsHelp("Błąd: " + ex.Message + " '" + CommandlineArgs.Output + "'");
                return;
            }

            var result = new Result();
            var parameters = ParseReportParameters(CommandlineArgs.Arguments);
            var data = new System.Data.DataSet(reportName);
            // A null table is skipped, and its errors are gathered in result. Each table that is
            // added takes its data set's name.
            foreach (var dataSet in DataSet.GetDataSets(report, reportName))
            {
                dataSet.SetArguments(parameters);
                var table = dataSet.GetTable(result);
                if (table == null)
                    continue;
                table.TableName = dataSet.Name;
                data.Tables.Add(table);
            }
            // Failures from every data set are reported together after all of them have been
            // tried.
            if (result.Fail)
                LineArgsHelper.ShowArgsHelp(result + "");

            using (var xtraReport = new XtraReport())
            {
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(report.LayoutData)))
                    xtraReport.LoadLayout(stream);
                xtraReport.DataSource = data;
                // Only parameters that the layout declares and that the -a pairs name are set; any
                // other pairs reach the data sets only.
                foreach (var parameter in xtraReport.Parameters.Cast<Parameter>().Where(p => parameters.ContainsKey(p.Name)))
                    parameter.Value = parameters[parameter.Name];
                ExportReport(xtraReport, type);
            }
        }
    }
}
