/*
 * Holds the settings of a data grid in a view template, which XmlSerializer reads and writes:
 * scalar settings as attributes, lists and nested actions or grids as child elements. Every list
 * starts empty rather than null. Each setting with an initializer keeps that value when its
 * attribute is missing from the XML, so most Allow, Show and Print switches default to on.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>
	/// Inherits UiGrid's layouts, ViewName and print settings. UiHelper.GetUiElementType ranks it
	/// as Grid, and a UiGridReport holds one.
	/// </summary>
	public class UiDataGrid : UiGrid {
		public List<Column> Columns { get; set; } = new List<Column>();
		public List<UiAction> Actions { get; set; } = new List<UiAction>();
		public List<UitAction> UitActions { get; set; } = new List<UitAction>();
		/// <summary>
		/// The single actions have no initializer, so they stay null when the XML lacks them, and
		/// code using them must allow for that.
		/// </summary>
		public UiAction DoubleClickAction { get; set; }
		public UitAction DoubleClickUitAction { get; set; }
		public UitAction NewElementUitAction { get; set; }
		/// <summary>Action whose script gives the objects the grid offers to choose from.</summary>
		public UiAction ChooserItemSourceAction { get; set; }
		/// <summary>"Property=value" pairs set on a row the grid adds.</summary>
		public List<string> OnAddDefaultValues { get; set; } = new List<string>();
		/// <summary>
		/// AddButtons and AddButtonsActions are separate lists, each starting empty.
		/// </summary>
		public List<UiAddButton> AddButtons { get; set; } = new List<UiAddButton>();
		public List<UiAction> AddButtonsActions { get; set; } = new List<UiAction>();
		/// <summary>
		/// Two separate rule lists; a grid without them keeps both empty.
		/// </summary>
		public List<FormattingRule> FormattingRules { get; set; } = new List<FormattingRule>();
		public List<FormattingRule> ColumnsFormattingRules { get; set; } = new List<FormattingRule>();
		/// <summary>Grid shown under each row, bound to a list property of the row.</summary>
		public UiDataGrid DetailGrid { get; set; }
		/// <summary>Form (view name) opened to add a row.</summary>
		[XmlAttribute] public string OnAdd { get; set; }
		/// <summary>Form (view name) shown beside the grid for the focused row.</summary>
		[XmlAttribute] public string Preview { get; set; }
		/// <summary>
		/// The Preview, Feature and Attachment settings each come as a Dock, a Size and a State;
		/// Dock defaults to Right, Size to 300 and State to false.
		/// </summary>
		[XmlAttribute] public DockType PreviewDock { get; set; } = DockType.Right;
		[XmlAttribute] public double PreviewSize { get; set; } = 300;
		[XmlAttribute] public bool PreviewState { get; set; }
		[XmlAttribute] public DockType FeatureDock { get; set; } = DockType.Right;
		[XmlAttribute] public double FeatureSize { get; set; } = 300;
		[XmlAttribute] public bool FeatureState { get; set; }
		[XmlAttribute] public DockType AttachmentDock { get; set; } = DockType.Right;
		[XmlAttribute] public double AttachemntSize { get; set; } = 300;
		[XmlAttribute] public bool AttachmentState { get; set; }
		[XmlAttribute] public string ColumnsBinding { get; set; }
		[XmlAttribute] public string ChooseFilter { get; set; }
		[XmlAttribute] public string KeyField { get; set; }
		[XmlAttribute] public string ParentField { get; set; }
		/// <summary>
		/// Both enums fall back to their zero member when the attribute is absent.
		/// </summary>
		[XmlAttribute] public UiGroupSummaryDisplayMode GroupSummaryDisplayMode { get; set; }
		[XmlAttribute] public RowSummaryMode TotalSummaryMode { get; set; }
		/// <summary>
		/// Adding, editing, removing, refreshing, saving the template and notifications default to
		/// allowed; AllowChoose and AllowTreeDragDrop default to off.
		/// </summary>
		[XmlAttribute] public bool AllowAdd { get; set; } = true;
		[XmlAttribute] public bool AllowEdit { get; set; } = true;
		[XmlAttribute] public bool AllowRemove { get; set; } = true;
		[XmlAttribute] public bool AllowChoose { get; set; }
		[XmlAttribute] public bool AllowRefresh { get; set; } = true;
		[XmlAttribute] public bool AllowSaveTemplate { get; set; } = true;
		[XmlAttribute] public bool AllowNotifications { get; set; } = true;
		[XmlAttribute] public bool AllowTreeDragDrop { get; set; }
		[XmlAttribute] public bool EditInline { get; set; }
		[XmlAttribute] public bool AutoPopulateColumns { get; set; }
		[XmlAttribute] public bool AutoWidth { get; set; }
		/// <summary>
		/// Multi-row selection defaults to on, unlike most other plain switches here.
		/// </summary>
		[XmlAttribute] public bool MultiRowsSelect { get; set; } = true;
		[XmlAttribute] public bool ShowAutoFilterRow { get; set; }
		[XmlAttribute] public bool ShowCriteriaInAutoFilterRow { get; set; }
		[XmlAttribute] public bool ImmediateUpdateAutoFilter { get; set; }
		[XmlAttribute] public bool ShowGroupPanel { get; set; }
		[XmlAttribute] public bool ShowGroupedColumns { get; set; }
		[XmlAttribute] public bool ShowTotalSummary { get; set; }
		/// <summary>
		/// The indicator and both grid-line switches default to on; the other Show options default
		/// to off.
		/// </summary>
		[XmlAttribute] public bool ShowIndicator { get; set; } = true;
		[XmlAttribute] public bool ShowHorizontalLines { get; set; } = true;
		[XmlAttribute] public bool ShowVerticalLines { get; set; } = true;
		[XmlAttribute] public bool UseEvenRowBackground { get; set; }
		[XmlAttribute] public bool ExpandGroupsOnLoad { get; set; }
		[XmlAttribute] public bool SummarySelected { get; set; }
		[XmlAttribute] public bool RefreshOnAdd { get; set; }
		[XmlAttribute] public bool RefreshOnDelete { get; set; }
		[XmlAttribute] public bool RefreshDataOnNotification { get; set; }
		[XmlAttribute] public bool DisableRefreshPreviewOnNotification { get; set; }
		[XmlAttribute] public bool DisableFormNavigation { get; set; }
		[XmlAttribute] public bool DisableSortOnColumHeaderClick { get; set; }
		[XmlAttribute] public bool DontRemoveFormDb { get; set; }
		/// <summary>
		/// All four print switches default to on and are kept alongside UiGrid's own print
		/// settings.
		/// </summary>
		[XmlAttribute] public bool PrintAllGroups { get; set; } = true;
		[XmlAttribute] public bool PrintAutoWidth { get; set; } = true;
		[XmlAttribute] public bool PrintColumnHeaders { get; set; } = true;
		[XmlAttribute] public bool PrintTotalSummary { get; set; } = true;
	}
}
