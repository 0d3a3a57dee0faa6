using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Worm {
	/// <summary>
	/// Loads the plug-ins: the assemblies (*.dll) of the folders (GlobalSettings.PluginsPath when
	/// none are given). Their types are offered to the program (custom controls, extended objects) and
	/// their mapped classes get their tables with the other modules'.
	/// </summary>
	public class PluginModule : WormModule {
		private static readonly List<Type> _types = new List<Type>();

		public PluginModule(string[] folders) {
			foreach (string folder in folders ?? new[] { GlobalSettings.PluginsPath })
				foreach (string file in Directory.Exists(folder) ? Directory.GetFiles(folder, "*.dll") : new string[0])
					try {
						_types.AddRange(Assembly.LoadFrom(file).GetExportedTypes().Where(t => !_types.Contains(t)));
					} catch (Exception ex) {
						LoadResults.Add(new Result().AddError("Nie można wczytać wtyczki " + Path.GetFileName(file) + ": " + ex.Message));
					}
		}

		public static IEnumerable<Type> Types => _types;

		/// <summary>The errors of the plug-ins that could not be read.</summary>
		public static List<Result> LoadResults { get; } = new List<Result>();

		public override IEnumerable<TableAdapter> RegisteredAdapters =>
			_types.Where(t => !t.IsAbstract && !t.ContainsGenericParameters && typeof(DbObject).IsAssignableFrom(t)).Select(Factory.GetTableAdapter).ToList();

		/// <summary>The extension types (plug-ins' included) of the objects of the type.</summary>
		public static IEnumerable<Type> GetExtendedObjects(Type type) => ExtendedObjectSet.GetExtendedTypes(type);
	}
}
