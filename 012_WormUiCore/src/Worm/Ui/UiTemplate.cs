using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Worm.Ui.Core;

namespace Worm.Ui {
	/// <summary>The views (containers) of one object type, as a resource or file holds them.</summary>
	[XmlRoot("UiTemplate")]
	public class UiTemplate {
		[XmlAttribute] public string Name { get; set; }
		/// <summary>A framework template that is never restored into a database.</summary>
		[XmlAttribute] public bool IsSystem { get; set; }
		public List<UiContainer> Containers { get; set; } = new List<UiContainer>();
		/// <summary>The template's source could not be read; it has no containers.</summary>
		[XmlIgnore] public bool HasErrors { get; set; }

		/// <summary>A new, empty report template named after the view, or uniquely when the name is taken.</summary>
		public static UiTemplate CreateNewReportViewTemplate(string viewName, string category) {
			var check = UiHelper.ReportExists(viewName);
			return new UiTemplate { Name = check.Succeed ? (string)check.Data : (viewName ?? "Report").GetUniqueName() };
		}

		/// <summary>A copy of the report view as the view of a new report template.</summary>
		public static UiContainer CopyReportContainer(UiContainer container) {
			var copy = container.CopyContainer();
			copy.ObjectName = CreateNewReportViewTemplate(copy.Name, copy.Category).Name;
			return copy;
		}

		/// <summary>The container of that view name, or the first one when the name is empty.</summary>
		public UiContainer GetContainer(string viewName) {
			return string.IsNullOrEmpty(viewName) ? Containers.FirstOrDefault() : Containers.FirstOrDefault(c => c.Name == viewName);
		}
	}
}
