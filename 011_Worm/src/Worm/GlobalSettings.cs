using System;
using System.IO;

namespace Worm {
	/// <summary>The program's folders (under the program's own name, Factory.AppName) and whether views are being designed.</summary>
	public static class GlobalSettings {
		private static string AppFolder => Factory.AppName ?? "Worm";

		/// <summary>Data shared by the machine's users: settings, licence cache, templates, plug-ins.</summary>
		public static string CommonApplicationDataFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AppFolder);

		/// <summary>Data of the Windows user (own settings).</summary>
		public static string UserApplicationDataFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppFolder);

		public static string TemplatesPath => Path.Combine(CommonApplicationDataFolder, "Templates");
		public static string PluginsPath => Path.Combine(CommonApplicationDataFolder, "Plugins");
		public static string IconsPath => Path.Combine(CommonApplicationDataFolder, "Icons");
		public static string ReportReferencesPath => Path.Combine(CommonApplicationDataFolder, "ReportReferences");

		/// <summary>Set while a view is open in the designer.</summary>
		public static bool IsDesign { get; set; }
	}
}
