using System.Collections.Generic;

namespace Worm.Ui.Core {
	/// <summary>The assemblies whose resources hold the program's templates, scripts and Uit containers.</summary>
	public static class TemplateModule {
		/// <summary>Filled by WormUiModule from the assembly names the program gives it.</summary>
		public static List<AssemblyResources> AssemblyResources { get; } = new List<AssemblyResources>();
	}
}
