using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Worm.Authentication;

namespace Worm.Ui.Core {
	/// <summary>A filter of a view: Expression is its default condition, e.g. "Equals(1)" or "Period(ThisMonth)".</summary>
	public class UiFilter : ICloneable {
		public UiFilter() {
		}

		public UiFilter(string binding, string text, string expression, UiContainer container, bool isEnabled = false) {
			Binding = binding;
			Text = text;
			Expression = expression;
			Container = container;
			IsEnabled = isEnabled;
			Name = StringExtension.GetUniqueName("FLT");
		}

		[XmlAttribute] public string Name { get; set; }
		[XmlAttribute] public string Binding { get; set; }
		[XmlAttribute] public string Text { get; set; }
		[XmlAttribute] public string Description { get; set; }
		[XmlAttribute] public string Expression { get; set; }
		[XmlAttribute] public string DefaultValue { get; set; }
		[XmlAttribute] public UiFilterType Type { get; set; }
		[XmlAttribute] public string FieldType { get; set; }
		[XmlAttribute] public bool IsEnabled { get; set; }
		[XmlAttribute] public bool IsHidden { get; set; }
		[XmlAttribute] public bool AllowEnableChanged { get; set; }
		[XmlAttribute] public bool HideOperatorInLabel { get; set; }
		[XmlAttribute] public ValuesType ValuesType { get; set; }
		public List<UiComboBoxValue> AvalValues { get; set; } = new List<UiComboBoxValue>();
		/// <summary>Properties the user may switch the filter to.</summary>
		public List<UiComboBoxValue> AvalBindings { get; set; } = new List<UiComboBoxValue>();
		/// <summary>SQL condition of a Query filter, kept as CDATA.</summary>
		public XmlCDataSection FilterQuery { get; set; }

		[XmlAttribute] public bool AllowMultiChoose { get; set; }
		/// <summary>Only users of the system role may switch the filter.</summary>
		[XmlAttribute] public bool IsAdministratorFilter { get; set; }
		[XmlAttribute] public bool UseAdvancedSearch { get; set; }
		/// <summary>Full name of the object type a DbObject filter chooses from.</summary>
		[XmlAttribute] public string ObjectType { get; set; }
		/// <summary>SQL giving the values offered; FieldName is the shown column, FieldValue the value column.</summary>
		public string ValuesQueryText { get; set; }
		[XmlAttribute] public string FieldName { get; set; }
		[XmlAttribute] public string FieldValue { get; set; }
		[XmlAttribute] public string DataSetName { get; set; }
		/// <summary>The chosen arguments of the expression, as the filter writes them.</summary>
		[XmlAttribute] public string ExpressionArguments { get; set; }
		/// <summary>The chosen value as shown to the user.</summary>
		[XmlAttribute] public string DisplayValue { get; set; }

		[XmlIgnore] public UiContainer Container { get; set; }
		/// <summary>The data set (named by DataSetName) the filter's values come from, set by its report.</summary>
		[XmlIgnore] public Reports.DataSet DataSet { get; set; }

		/// <summary>Whether the logged user may switch the filter on and off.</summary>
		public bool CanBeChanged() => AllowEnableChanged && (!IsAdministratorFilter || Session.LoggedUser?.IsInSystemRole == true);

		/// <summary>The filter the expression stands for (null when there is none).</summary>
		public FilterBase CreatePreFilter() => PreFilterParser.CreateFilter(this);

		/// <summary>A copy whose value lists can be changed without touching this filter.</summary>
		public object Clone() {
			var copy = (UiFilter)MemberwiseClone();
			copy.AvalValues = AvalValues.Select(v => new UiComboBoxValue(v.Binding, v.Text)).ToList();
			copy.AvalBindings = AvalBindings.Select(v => new UiComboBoxValue(v.Binding, v.Text)).ToList();
			return copy;
		}
	}
}
