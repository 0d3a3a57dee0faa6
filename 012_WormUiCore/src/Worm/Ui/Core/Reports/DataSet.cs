using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Worm.Authentication;
using Worm.Core;
using Worm.Settings;

namespace Worm.Ui.Core.Reports {
	/// <summary>
	/// A named SQL query of a data source that analysis reports read. The query refers to its report
	/// filters as @Binding (given as parameters) and to the globals @@UserId, @@Today and @@Now.
	/// </summary>
	[DbTable("DataSet")]
	public class DataSet : DbObject<DataSet> {
		private static readonly XmlSerializer FiltersSerializer = new XmlSerializer(typeof(List<UiFilter>));
		private static readonly Regex ParameterRegex = new Regex(@"(?<!@)@([A-Za-z_]\w*)");
		private List<UiFilter> _reportFilters;
		private DataTable _schemaTable;

		[DbField(100, FieldFlags.Required | FieldFlags.Unique)] public string Name { get; set; }
		[DbField(500)] public string Description { get; set; }
		[DbField(FieldFlags.Clob)] public string Query { get; set; }
		[DbField(FieldFlags.Nullable)] public int? DataSourceId { get; set; }
		[DbField("Filters", FieldFlags.Clob)] public string FiltersXml { get; set; }

		/// <summary>The source the query runs on (the program's database when none is chosen).</summary>
		public DataSource DataSource => DbObject<DataSource>.Get(DataSourceId) ?? new DataSource { Name = "" };

		/// <summary>The filters of the reports built on the data set (stored with it).</summary>
		public List<UiFilter> ReportFilters {
			get => _reportFilters ?? (_reportFilters = ReadFilters(FiltersXml));
			set => _reportFilters = value;
		}

		/// <summary>The report filters that are values of the query's parameters.</summary>
		public IEnumerable<UiFilter> ParameterFilters => ReportFilters.Where(f => f.CreatePreFilter() is ParameterFilter);

		/// <summary>The columns of the query (read once).</summary>
		public DataTable SchemaTable => _schemaTable ?? (_schemaTable = Run(new Result(), true));

		protected override void OnBeforeSave(Result result) {
			base.OnBeforeSave(result);
			if (_reportFilters != null) FiltersXml = WriteFilters(_reportFilters);
			_schemaTable = null;
		}

		/// <summary>The rows of the query with the filters' values; an error goes to the result (the table is then empty).</summary>
		public DataTable GetTable(Result result) => Run(result, false);

		private DataTable Run(Result result, bool schemaOnly) {
			var table = new DataTable(Name);
			try {
				var provider = DataSource.DbProvider;
				var parameters = new List<KeyValuePair<string, TypedValue>>();
				var query = ParameterRegex.Replace(ParseGlobals(Query ?? ""), m => {
					var filter = ReportFilters.FirstOrDefault(f => f.Binding == m.Groups[1].Value);
					if (filter == null) return m.Value;
					var values = FilterBase.ParseArguments(filter.ExpressionArguments).Select(a => ToValue(a, filter.FieldType)).ToList();
					if (values.Count == 0) values.Add(null);
					return string.Join(",", values.Select(v => {
						var name = m.Groups[1].Value + "_" + parameters.Count;
						parameters.Add(new KeyValuePair<string, TypedValue>(name, new TypedValue(v?.GetType() ?? typeof(string), v)));
						return provider.ParameterName(name);
					}));
				});
				using (var connection = provider.GetConnection(null))
				using (var command = provider.CreateCommand(connection, query, parameters.Select(provider.CreateParameter).ToList()))
				using (DbDataAdapter adapter = provider.GetDataAdapter(command)) {
					if (schemaOnly) adapter.FillSchema(table, SchemaType.Source);
					else adapter.Fill(table);
				}
			} catch (Exception ex) {
				result.AddError(ex);
			}
			return table;
		}

		private static object ToValue(string text, string fieldType) {
			var type = string.IsNullOrEmpty(fieldType) ? typeof(string) : UiHelper.ResolveType(fieldType) ?? Type.GetType("System." + fieldType) ?? typeof(string);
			if (string.IsNullOrEmpty(text) || type == typeof(string)) return text;
			type = type.UnwrapNullable();
			return type == typeof(DateTime) ? DateTime.Parse(text, CultureInfo.InvariantCulture) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		/// <summary>Gives the parameter filters named by the bindings their values (name=value of the command line), as the report's parameter window does.</summary>
		public void SetArguments(IDictionary<string, string> arguments) {
			foreach (var filter in ParameterFilters) {
				var argument = arguments.FirstOrDefault(a => string.Equals(a.Key, filter.Binding?.Trim(), StringComparison.InvariantCultureIgnoreCase));
				if (argument.Key != null)
					filter.ExpressionArguments = filter.DisplayValue = argument.Value;
			}
		}

		#region Saved filters of a report

		private string SettingKey(string reportName) => "Report." + reportName + ".DataSet." + Name;

		/// <summary>Keeps the filters (with their parameter values in WithParameters mode) for the user of the report (the logged one by default).</summary>
		public Result SaveFilters(string reportName, SaveParamMode mode = SaveParamMode.Filters, int? userId = null) {
			var filters = ReportFilters.Select(f => (UiFilter)f.Clone()).ToList();
			if (mode == SaveParamMode.Filters)
				filters.ForEach(f => f.ExpressionArguments = f.DisplayValue = null);
			return Setting.SetValue(userId ?? Session.LoggedUser?.Id, SettingKey(reportName), WriteFilters(filters));
		}

		public Result RemoveFilters(string reportName, int userId) {
			var setting = Setting.Get(s => s.Key == SettingKey(reportName) && s.OwnerId == userId);
			return setting == null ? new Result() : setting.Delete();
		}

		/// <summary>Puts the logged user's saved state of the report's filters onto the data set's filters.</summary>
		public void RestoreValues(string reportName) {
			var saved = ReadFilters(Setting.GetValue<string>(Session.LoggedUser?.Id, SettingKey(reportName)));
			foreach (var filter in ReportFilters) {
				var state = saved.FirstOrDefault(s => s.Binding == filter.Binding);
				if (state == null) continue;
				filter.IsEnabled = state.IsEnabled;
				filter.Expression = state.Expression;
				if (state.ExpressionArguments != null) {
					filter.ExpressionArguments = state.ExpressionArguments;
					filter.DisplayValue = state.DisplayValue;
				}
			}
		}

		#endregion

		/// <summary>The report's data sets in its order, with the logged user's saved filters.</summary>
		public static IEnumerable<DataSet> GetDataSets(IQuerableReport report, string reportName) {
			var names = report.DataSetsNames.ToList();
			var sets = Where(ds => names.Contains(ds.Name)).Load();
			foreach (var set in sets) set.RestoreValues(reportName);
			return sets.OrderBy(ds => names.IndexOf(ds.Name)).ToList();
		}

		/// <summary>The query with the globals @@UserId, @@Today and @@Now written in.</summary>
		public static string ParseGlobals(string query) {
			if (string.IsNullOrEmpty(query)) return query;
			return query.Replace("@@UserId", Factory.Provider.FormatValue(Session.LoggedUser?.Id))
				.Replace("@@Today", Factory.Provider.FormatValue(DateTime.Today))
				.Replace("@@Now", Factory.Provider.FormatValue(DateTime.Now));
		}

		/// <summary>The values as an SQL list ("NULL" for none).</summary>
		public static string FormatValues(IEnumerable<object> values) {
			var list = values.Select(Factory.Provider.FormatValue).ToList();
			return list.Count == 0 ? "NULL" : string.Join(",", list);
		}

		private static List<UiFilter> ReadFilters(string xml) {
			if (string.IsNullOrEmpty(xml)) return new List<UiFilter>();
			using (var reader = new StringReader(xml)) return (List<UiFilter>)FiltersSerializer.Deserialize(reader);
		}

		private static string WriteFilters(List<UiFilter> filters) {
			using (var writer = new StringWriter()) {
				FiltersSerializer.Serialize(writer, filters);
				return writer.ToString();
			}
		}

		public override string ToString() => Name;
	}
}
