using System.Collections.Generic;
using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>A grid bound to a list (Binding empty: the view's own objects), with its saved column layouts.</summary>
	public abstract class UiGrid : UiControl {
		/// <summary>The column layout in use; null: the grid's own columns.</summary>
		public UiGridView DefaultView { get; set; }
		public List<UiGridView> SubViews { get; set; } = new List<UiGridView>();
		[XmlAttribute] public string GridFilter { get; set; }
		private string _viewName;
		/// <summary>Name of the view the grid's layout is saved under: unless set, the view (outermost container) holding the grid.</summary>
		[XmlAttribute] public string ViewName { get => _viewName ?? MainContainer?.Name; set => _viewName = value; }
		public bool ShouldSerializeViewName() => _viewName != null;
		[XmlAttribute] public string Caption { get; set; }
		[XmlAttribute] public bool AllowPrint { get; set; } = true;
		[XmlAttribute] public bool AllowExportToExcel { get; set; } = true;
		[XmlAttribute] public bool AllowFilterAdding { get; set; } = true;
		[XmlAttribute] public bool AllowSubViews { get; set; } = true;
		[XmlAttribute] public bool PrintReportName { get; set; } = true;
		[XmlAttribute] public bool PrintParameters { get; set; }
		[XmlAttribute] public bool PrintColumnsFilters { get; set; }
		/// <summary>Text printed under the report; empty: none.</summary>
		public string PrintAnnotation { get; set; }
		public PageSetup PageSetup { get; set; } = new PageSetup();
	}
}
