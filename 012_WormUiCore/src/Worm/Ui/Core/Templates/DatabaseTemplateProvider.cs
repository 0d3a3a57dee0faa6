using System.Collections.Generic;
using System.Linq;

namespace Worm.Ui.Core.Templates {
	/// <summary>Templates made of the default views (no user, no role) stored in the database.</summary>
	public class DatabaseTemplateProvider : TemplateProvider {
		protected override IEnumerable<string> LoadTemplateNames() => UserView.GetNames();

		protected override UiTemplate LoadTemplate(string name, Result result) {
			var containers = UserView.LoadDefaultsViews().Where(uv => uv.Name == name).Select(uv => uv.Container).Where(c => c != null).ToList();
			return containers.Count == 0 ? null : new UiTemplate { Name = name, Containers = containers };
		}
	}
}
