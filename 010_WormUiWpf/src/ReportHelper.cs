using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using Worm.Features;
using Worm.Provider;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf
{
    /// <summary>Running report queries and preparing XtraReports from the program's print templates.</summary>
    public static class ReportHelper
    {
        /// <summary>The database reports read when their data set names no other source.</summary>
        public static DbProvider GetDataBaseProvider() => Factory.Provider;

        /// <summary>The rows of the query as a table named tableName; an error goes to result and gives an empty table.</summary>
        public static DataTable GetDataTable(string query, string tableName, Result result, DbProvider dbProvider = null)
        {
            var table = new DataTable(tableName);
            var provider = dbProvider ?? GetDataBaseProvider();
            try
            {
                using (var connection = provider.GetConnection(null))
                using (var command = provider.CreateCommand(connection, query))
                using (var adapter = provider.GetDataAdapter(command))
                    adapter.Fill(table);
            }
            catch (Exception ex)
            {
                result.AddError(ex);
            }
            return table;
        }

        /// <summary>
        /// Prints the rows with the named print report of the container (its first report when no
        /// name is given), without a preview; parameterValues fill the report's parameters by name.
        /// </summary>
        public static Result QuickPrint(IList rows, string reportName, string printerName = null, int copies = 1, IDictionary<string, object> parameterValues = null, UiContainer container = null)
        {
            var result = new Result();
            var template = container?.Items.OfType<UiBasePrintReport>()
                .FirstOrDefault(r => string.IsNullOrEmpty(reportName) || r.Name == reportName || r.Text == reportName);
            if (template == null)
                return result.AddError($"Nie znaleziono wydruku '{reportName}'.");
            if (string.IsNullOrEmpty(template.LayoutData))
                return result.AddError($"Wydruk '{reportName}' nie ma zaprojektowanego układu.");
            try
            {
                var report = new XtraReport();
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(template.LayoutData)))
                    report.LoadLayout(stream);
                report.DataSource = rows;
                AddFeaturesCf(report);
                foreach (var parameter in report.Parameters.Where(p => parameterValues?.ContainsKey(p.Name) == true))
                    parameter.Value = parameterValues[parameter.Name];
                for (var i = 0; i < Math.Max(1, copies); i++)
                    report.Print(printerName);
            }
            catch (Exception ex)
            {
                result.AddError(ex);
            }
            return result;
        }

        /// <summary>The type of the report's rows (the element type of its data source).</summary>
        private static Type RowType(XtraReport report) =>
            report.DataSource == null ? null : UiHelper.GetGenericObjectType(report.DataSource);

        /// <summary>
        /// Adds a calculated field for every feature defined for the report's row type, named
        /// after the feature's shortcut, so report designers can print features like fields.
        /// </summary>
        public static void AddFeaturesCf(XtraReport report)
        {
            var type = RowType(report);
            if (type == null || !typeof(IFeaturable).IsAssignableFrom(type))
                return;
            foreach (var def in FeatureDef.GetDefinitions(type))
            {
                if (report.CalculatedFields.Any(cf => cf.Name == def.Shortcut))
                    continue;
                report.CalculatedFields.Add(new CalculatedField
                {
                    Name = def.Shortcut,
                    DataMember = report.DataMember,
                    FieldType = def.ValueType ?? typeof(string),
                    Expression = $"UniGetValue([This], 'Features[{def.Shortcut}].Value')"
                });
            }
        }

        /// <summary>
        /// The member paths of the report's rows that hold featured objects: "" for the row
        /// itself, then its properties of a featured type.
        /// </summary>
        public static IEnumerable<string> GetFeaturesBindings(XtraReport report)
        {
            var type = RowType(report);
            if (type == null)
                yield break;
            if (typeof(IFeaturable).IsAssignableFrom(type))
                yield return "";
            foreach (var property in type.GetProperties().Where(p => typeof(IFeaturable).IsAssignableFrom(p.PropertyType)))
                yield return property.Name;
        }

        /// <summary>Sets the report parameter named after the filter's binding to the filter's value.</summary>
        public static void SetXtraParamValue(XtraReport report, UiFilter filter)
        {
            var parameter = report.Parameters.Cast<Parameter>().FirstOrDefault(p => p.Name == filter.Binding);
            if (parameter == null)
                return;
            var value = filter.FieldValue ?? filter.DefaultValue;
            parameter.Value = value == null ? null : TypeHelper.ChangeTypeOrDefault(value, parameter.Type);
            var title = report.Parameters.Cast<Parameter>().FirstOrDefault(p => p.Name == filter.Binding + "_Title");
            if (title != null)
                title.Value = filter.DisplayValue;
        }
    }
}
