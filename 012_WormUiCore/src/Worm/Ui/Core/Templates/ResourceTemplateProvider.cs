/*
 * Lists and loads templates stored as XML text in a set of assembly resources, all under one
 * folder and extension. Names are gathered from every resource; loading a name reads the text from
 * the first resource holding it, passes it to GetTemplateFromSource and stamps the requested name
 * on the result.
 */
using System.Collections.Generic;
using System.Linq;

namespace Worm.Ui.Core.Templates {
	/// <summary>Templates shipped in assembly resources as "Templates/&lt;Name&gt;.xml".</summary>
	public class ResourceTemplateProvider : TemplateProvider {
		private const string Folder = "Templates";
		private const string Extension = ".xml";
		private static ResourceTemplateProvider _instance;
		private readonly IEnumerable<AssemblyResources> _resources;

		public ResourceTemplateProvider(IEnumerable<AssemblyResources> resources) {
			_resources = resources;
		}

		/// <summary>The provider over TemplateModule.AssemblyResources.</summary>
		public static ResourceTemplateProvider Instance => _instance ?? (_instance = new ResourceTemplateProvider(TemplateModule.AssemblyResources));

		/// <summary>
		/// Distinct lists a name found in several resources once; its text then comes from the
		/// first resource holding it.
		/// </summary>
		protected override IEnumerable<string> LoadTemplateNames() => _resources.SelectMany(r => r.GetFileNames(Folder, Extension)).Distinct();

		/// <summary>Every view of every template, as unsaved default views.</summary>
		public IEnumerable<UserView> UserViews =>
			Templates.SelectMany(t => t.Containers.Select(c => UserView.Create(c, t.Name)));

		/// <summary>The XML text of the template, or null.</summary>
		public string GetTemplateFromResource(string name) {
			// Resources are asked in order and the first non-null text wins, so "Order" reads
			// "Templates/Order.xml" from the earliest resource that has it.
			return _resources.Select(r => r.GetText(Folder + "/" + name + Extension)).FirstOrDefault(t => t != null);
		}

		protected override UiTemplate LoadTemplate(string name, Result result) {
			var template = GetTemplateFromSource(GetTemplateFromResource(name));
			// The template takes the name it was asked by, replacing any name the parsed XML gave.
			if (template != null) template.Name = name;
			return template;
		}
	}
}
