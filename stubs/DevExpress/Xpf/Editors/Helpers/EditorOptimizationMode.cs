// Stand-in for DevExpress Editors.Helpers (commercial, not served): only the members this project uses.
namespace DevExpress.Xpf.Editors.Helpers
{
	public enum EditorOptimizationMode { Disabled, Simple, Extended }
}
