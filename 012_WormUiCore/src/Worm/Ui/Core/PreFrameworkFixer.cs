namespace Worm.Ui.Core {
	/// <summary>The framework's steps run before the modules' tables change; the framework has none yet.</summary>
	public class PreFrameworkFixer : OrderedRunner {
	}
}
