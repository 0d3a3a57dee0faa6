using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Worm.Ui.Core {
	/// <summary>Steps that rewrite stored data and views after the tables are installed, with helpers for views.</summary>
	public abstract class FrameworkFixer : OrderedRunner {
		/// <summary>The grids anywhere in the container, and its panels at any depth.</summary>
		protected static IEnumerable<UiDataGrid> LoadGrids(UiContainer container, out IEnumerable<UiPanel> panels) {
			panels = container.AllElements.OfType<UiPanel>().ToList();
			return container.AllElements.OfType<UiDataGrid>().ToList();
		}

		/// <summary>Replaces the text in the scripts of every stored view.</summary>
		protected static Result UpdateScripts(string oldText, string newText) {
			var result = new Result();
			foreach (var view in UserView.All().Load()) {
				var container = view.Container;
				var scripts = container?.AllElements.OfType<UiScript>().Where(s => s.Script?.Value?.Contains(oldText) == true).ToList();
				if (scripts == null || scripts.Count == 0) continue;
				foreach (var script in scripts)
					script.Script = new XmlDocument().CreateCDataSection(script.Script.Value.Replace(oldText, newText));
				view.Content = TemplateProvider.SerializeContainer(container);
				result.Append(view.Save());
			}
			UserView.ClearCache();
			return result;
		}
	}
}
