/*
 * Describes one grid column for XmlSerializer: marked settings become attributes,
 * UnboundExpression, AutoFilterCriteria and FormattingRules become child elements, and XmlIgnore
 * members stay out of the XML. The derived Has and Is flags read the stored text or PropertyType
 * on each call, so they follow any later change.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>A column of a grid template.</summary>
	public class Column : UiColumnBase {
		[XmlAttribute] public string Mask { get; set; }
		[XmlAttribute] public int VisibleIndex { get; set; }
		[XmlAttribute] public bool ReadOnly { get; set; }
		/// <summary>
		/// Without XmlAttribute this text is written as a child element, unlike the settings around
		/// it.
		/// </summary>
		public string UnboundExpression { get; set; }

		[XmlAttribute] public string Name { get; set; }
		[XmlAttribute] public bool IsHidden { get; set; }
		[XmlAttribute] public bool IsReadonly { get; set; }
		[XmlAttribute] public string Filter { get; set; }
		[XmlAttribute] public string Cast { get; set; }
		[XmlAttribute] public string Icon { get; set; }
		[XmlAttribute] public string FeatureKey { get; set; }
		[XmlAttribute] public string UnboundType { get; set; }
		[XmlAttribute] public string ProgressBinding { get; set; }
		[XmlAttribute] public string SortOrder { get; set; }
		[XmlAttribute] public string GroupSummary { get; set; }
		[XmlAttribute] public string TotalSummary { get; set; }
		/// <summary>
		/// Starts at -1 rather than 0, and XmlSerializer leaves that value in place when the
		/// attribute is absent from the XML.
		/// </summary>
		[XmlAttribute] public int GroupIndex { get; set; } = -1;
		[XmlAttribute] public bool IsProgress { get; set; }
		[XmlAttribute] public bool IsImage { get; set; }
		[XmlAttribute] public bool AllowSpin { get; set; }
		[XmlAttribute] public bool AllowDelButton { get; set; }
		[XmlAttribute] public double PopupMaxWidth { get; set; }
		[XmlAttribute] public double PopupMaxHeight { get; set; }
		[XmlAttribute] public UiColumnChooserType Chooser { get; set; }
		[XmlAttribute] public UiColumnGroupInterval GroupInterval { get; set; }
		[XmlAttribute] public UiFilterPopupMode FilterPopupMode { get; set; }
		[XmlAttribute] public UiImageStretch ImageStretch { get; set; }
		/// <summary>
		/// XmlSerializer cannot write a nullable value as an attribute, so this one is an element;
		/// null means no criteria is set.
		/// </summary>
		public UiClauseType? AutoFilterCriteria { get; set; }
		public List<FormattingRule> FormattingRules { get; set; } = new List<FormattingRule>();

		// Worked out from the binding when a grid is built; not stored.
		[XmlIgnore] public bool IsFeature { get; set; }
		[XmlIgnore] public bool IsNativeFeature { get; set; }
		[XmlIgnore] public bool IsIndexed { get; set; }
		/// <summary>
		/// False while PropertyType is null, since IsAssignableFrom gives false for a null type.
		/// </summary>
		[XmlIgnore] public bool IsDbObject => typeof(IDbObject).IsAssignableFrom(PropertyType);
		[XmlIgnore] public bool IsSubjectIface { get; set; }
		[XmlIgnore] public System.Type PropertyType { get; set; }
		[XmlIgnore] public string PropertyName { get; set; }
		[XmlIgnore] public bool HasMask => !string.IsNullOrEmpty(Mask);
		[XmlIgnore] public bool HasFilter => !string.IsNullOrEmpty(Filter);
		/// <summary>
		/// Either part alone is enough; e.g. an UnboundType of "Decimal" with no expression still
		/// gives true.
		/// </summary>
		[XmlIgnore] public bool IsUnbound => !string.IsNullOrEmpty(UnboundExpression) || !string.IsNullOrEmpty(UnboundType);
	}
}
