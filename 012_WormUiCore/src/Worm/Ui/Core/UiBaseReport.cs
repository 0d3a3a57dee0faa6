using System.Collections.Generic;
using System.Xml.Serialization;

namespace Worm.Ui.Core {
	/// <summary>A report element of a report view.</summary>
	public abstract class UiBaseReport : UiControl {
		/// <summary>Parameters the user is asked for before the report runs.</summary>
		public List<UiFilter> ParameterFilters { get; set; } = new List<UiFilter>();
		public string ReportDescription { get; set; }
		[XmlAttribute] public string ShortDescription { get; set; }
	}
}
