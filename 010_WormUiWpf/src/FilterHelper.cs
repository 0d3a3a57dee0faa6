/*
 * Fills report filter controls with data and rewrites their queries. GetItemSource runs a filter's
 * values query through GetDataTable and turns each row into a combo box item. GetDataTable uses
 * the dataset's own provider, or the application default when there is no dataset, and expands
 * global placeholders before running the query. ReplaceTableVariables fills @@Table placeholders
 * from a report control's focused, selected and listed ids. GetValueOrDefault falls back to a
 * typed default taken from the dataset's schema.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;


using Worm.Ui.Core;


using Worm.Ui.Core.Reports;
using DataSet = Worm.Ui.Core.Reports.DataSet;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.UiControls;


namespace Worm.Ui.Wpf
{
    internal static partial class FilterHelper
    {
        private static readonly Regex __tableVariableRegEx = new Regex(@"@@Table.(?<param>\w*)");

        /// <summary>
        /// This is an iterator, so the query runs only when the result is enumerated, and it runs
        /// again on each enumeration.
        /// </summary>
        internal static IEnumerable<UiComboBoxValue> GetItemSource(UiFilter filter, DataSet dataSet = null)
        {
            Result res = new Result();
            var dt = GetDataTable(filter.ValuesQueryText, res, dataSet);
            // Items are produced only when a table came back and both column names are set;
            // otherwise the sequence is empty.
            if (dt!=null && !String.IsNullOrEmpty(filter.FieldName) && !String.IsNullOrEmpty(filter.FieldValue))
            {
                foreach (DataRow row in dt.Rows)
                {
                    yield return new UiComboBoxValue()
                    {
                        Text = row[filter.FieldName].ToString(),
                        Binding = row[filter.FieldValue].ToString()
                    };
                }    
            }
        }

        internal static DataTable GetDataTable(string query, Result result, DataSet dataSet)
        {
            // A null dataset means the application-wide provider; otherwise the values come from
            // the same database as the report.
            var dbProvider = dataSet==null ? ReportHelper.GetDataBaseProvider() : dataSet.DataSource.DbProvider;
            query = DataSet.ParseGlobals(query);
            return ReportHelper.GetDataTable(query, "Table", result, dbProvider: dbProvider);
        }

        internal static string ReplaceTableVariables(string query, UiDbObjectReportControl control)
        {
            // Replace swaps every occurrence of the matched text, so a repeated placeholder is
            // handled by its first match and later matches change nothing.
            foreach (Match match in __tableVariableRegEx.Matches(query))
            {
                var name = match.Groups["param"].Value;
                // Names other than the three cases keep this empty value, so the placeholder is
                // removed from the query.
                var value = "";
                switch (name)
                {
                    case "FocusedId":
                        value = Factory.Provider.FormatValue(control.SourceFocusedId);
                        break;
                    case "SelectedIds":
                        // A null id collection is formatted as an empty sequence instead of
                        // failing.
                        value = DataSet.FormatValues(control.SourceSelectedIds?.Cast<object>()??Enumerable.Empty<object>());
                        break;
                    case "ItemsSourceIds":
                        value = DataSet.FormatValues(control.SourceItemsIds?.Cast<object>() ?? Enumerable.Empty<object>());
                        break;
                }
                query = query.Replace(match.Value, value);
            }
            
            return query;
        }

        /// <summary>
        /// Explicit ExpressionArguments win. With no dataset they are returned even when empty.
        /// Otherwise a schema column named after FieldValue supplies its type's default value from
        /// TypeHelper, formatted by the dataset's provider.
        /// </summary>
        internal static string GetValueOrDefault(UiFilter paramFilter, DataSet dataSet)
        {
            var res = paramFilter.ExpressionArguments;
            if (dataSet == null)
                return res;
            var schema = dataSet.SchemaTable;
            if (!String.IsNullOrEmpty(res) || schema == null)
                return res;

            var column = schema.Columns.Cast<DataColumn>().FirstOrDefault(c => c.ColumnName == paramFilter.FieldValue);
            if (column != null)
                res = dataSet.DataSource.DbProvider.FormatValue(TypeHelper.DefaultValue(column.DataType));

            return res;
        }

        /// <summary>
        /// Adds one grid column per table column, using the column name as both binding and header;
        /// existing grid columns are kept.
        /// </summary>
        private static void GenerateColumns(UiDataGrid uiDataGrid, DataTable dataTable)
        {
            foreach (DataColumn dc in dataTable.Columns)
            {
                uiDataGrid.Columns.Add(new Column()
                {
                    Binding = dc.ColumnName,
                    Text = dc.ColumnName
                });
            }
        }
    }
}
