/*
 * Reads view templates from XML files in a folder, naming each after its file name without
 * extension; files are listed anew on every lookup, and a missing folder gives no templates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Worm.Ui.Core.Templates {
	/// <summary>Templates kept as "&lt;Name&gt;.xml" files in a folder (and its subfolders when asked); an unreadable file gives a template flagged HasErrors.</summary>
	public class XmlTemplateProvider : TemplateProvider {
		private readonly string _path;
		private readonly SearchOption _search;

		public XmlTemplateProvider(string path, bool includeSubfolders) {
			_path = path;
			_search = includeSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
		}

		private IEnumerable<string> Files => Directory.Exists(_path) ? Directory.EnumerateFiles(_path, "*.xml", _search) : Enumerable.Empty<string>();

		protected override IEnumerable<string> LoadTemplateNames() => Files.Select(Path.GetFileNameWithoutExtension).Distinct();

		protected override UiTemplate LoadTemplate(string name, Result result) {
			// With subfolders searched, two files may share a name; the first one listed wins.
			var file = Files.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
			if (file == null) return null;
			try {
				var template = GetTemplateFromSource(File.ReadAllText(file));
				// Set after parsing, so containers without an object have already taken the name
				// written in the XML.
				template.Name = name;
				return template;
			} catch (InvalidOperationException e) {
				result.AddError($"Szablon '{file}' jest uszkodzony: {e.InnerException?.Message ?? e.Message}");
				return new UiTemplate { Name = name, HasErrors = true };
			}
		}
	}
}
