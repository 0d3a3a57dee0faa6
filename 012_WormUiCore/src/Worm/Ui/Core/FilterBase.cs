using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Worm.Ui.Core {
	/// <summary>A filter of a view made from a UiFilter: its operator and the arguments of its expression, e.g. Equals(1,2).</summary>
	public abstract class FilterBase {
		protected FilterBase(UiFilter uiFilter, string operatorName, string arguments) {
			UiFilter = uiFilter;
			OperatorName = operatorName;
			Arguments = ParseArguments(arguments);
			IsEnabled = uiFilter.IsEnabled;
		}

		public UiFilter UiFilter { get; }
		public string OperatorName { get; }
		public string[] Arguments { get; set; }
		public bool IsEnabled { get; set; }
		public string Binding => UiFilter.Binding;
		public string Name => UiFilter.Name;
		public string Text => UiFilter.Text;
		public UiFilterType Type {
			get => UiFilter.Type;
			set => UiFilter.Type = value;
		}
		public bool HideOperatorInLabel => UiFilter.HideOperatorInLabel;
		/// <summary>The expression with the current arguments, e.g. "Between(1,5)".</summary>
		public string Expression => OperatorName + "(" + Join(Arguments) + ")";
		public bool IsHidden => UiFilter.IsHidden;
		/// <summary>Shown on the view's filter bar; query filters only feed a report's SQL.</summary>
		public virtual bool IsBarFilter => UiFilter.Type != UiFilterType.Query;
		/// <summary>The bar item showing the filter, set by the view.</summary>
		public object BarItem { get; set; }
		public virtual string DisplayText => string.Join(", ", Arguments);

		/// <summary>The type of the filtered value (UiFilter.FieldType, e.g. "DateTime"; text when unset).</summary>
		public Type FieldType {
			get {
				var name = UiFilter.FieldType;
				if (string.IsNullOrEmpty(name)) return typeof(string);
				return UiHelper.ResolveType(name) ?? System.Type.GetType("System." + name) ?? typeof(string);
			}
		}

		/// <summary>The argument as the field's type (invariant culture), or null when empty.</summary>
		protected object Convert(string argument) {
			if (string.IsNullOrEmpty(argument)) return null;
			var type = FieldType.UnwrapNullable();
			if (type.IsEnum) return Enum.Parse(type, argument, true);
			if (type == typeof(DateTime)) return DateTime.Parse(argument, CultureInfo.InvariantCulture);
			return System.Convert.ChangeType(argument, type, CultureInfo.InvariantCulture);
		}

		/// <summary>The arguments of an expression text: "1, 'a,b', 3" gives 1 / a,b / 3.</summary>
		public static string[] ParseArguments(string arguments) {
			var result = new List<string>();
			if (string.IsNullOrWhiteSpace(arguments)) return result.ToArray();
			var current = new System.Text.StringBuilder();
			var quoted = false;
			foreach (var c in arguments) {
				if (c == '\'') quoted = !quoted;
				else if (c == ',' && !quoted) {
					result.Add(current.ToString().Trim());
					current.Clear();
				} else current.Append(c);
			}
			result.Add(current.ToString().Trim());
			return result.ToArray();
		}

		/// <summary>The values as expression arguments (quoted when they hold a comma; dates invariant).</summary>
		public static string Join(IEnumerable<object> values) {
			return string.Join(",", values.Select(v => {
				var text = v is DateTime d ? d.ToString("s", CultureInfo.InvariantCulture) : System.Convert.ToString(v, CultureInfo.InvariantCulture);
				return text != null && text.Contains(",") ? "'" + text + "'" : text;
			}));
		}
	}
}
