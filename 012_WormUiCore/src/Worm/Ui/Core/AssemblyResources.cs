using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;

namespace Worm.Ui.Core {
	/// <summary>
	/// The files an assembly carries: embedded resources (by their logical name, e.g. "Templates/Order.xml")
	/// and WPF resources (the lower-case paths of its .g.resources). Paths are matched without regard to case.
	/// </summary>
	public class AssemblyResources {
		private readonly Dictionary<string, Func<Stream>> _files = new Dictionary<string, Func<Stream>>(StringComparer.OrdinalIgnoreCase);

		public AssemblyResources(Assembly assembly) {
			Assembly = assembly;
			var wpfResources = assembly.GetName().Name + ".g.resources";
			foreach (var name in assembly.GetManifestResourceNames()) {
				if (name == wpfResources) {
					using (var reader = new ResourceReader(assembly.GetManifestResourceStream(name)))
						foreach (DictionaryEntry entry in reader)
							if (entry.Value is Stream stream) {
								var bytes = new byte[stream.Length];
								stream.ReadExactly(bytes);
								_files[(string)entry.Key] = () => new MemoryStream(bytes);
							}
				} else {
					var manifestName = name;
					_files[name.Replace('\\', '/')] = () => assembly.GetManifestResourceStream(manifestName);
				}
			}
		}

		public Assembly Assembly { get; }

		/// <summary>Paths of the files, e.g. "Templates/Order.xml".</summary>
		public IEnumerable<string> Names => _files.Keys;

		/// <summary>The file's text (UTF-8), or null when the assembly has no such file.</summary>
		public string GetText(string path) {
			if (!_files.TryGetValue(path.Replace('\\', '/'), out var open)) return null;
			using (var reader = new StreamReader(open(), Encoding.UTF8))
				return reader.ReadToEnd();
		}

		/// <summary>The names of the files in the folder with the extension, without either.</summary>
		public IEnumerable<string> GetFileNames(string folder, string extension) {
			var prefix = folder.TrimEnd('/') + "/";
			return Names.Where(n => n.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && n.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
				.Select(n => n.Substring(prefix.Length, n.Length - prefix.Length - extension.Length));
		}
	}
}
