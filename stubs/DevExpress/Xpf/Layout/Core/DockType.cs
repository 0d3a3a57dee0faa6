// Stand-in for DevExpress Layout.Core (commercial, not served): only the members this project uses.
namespace DevExpress.Xpf.Layout.Core
{
	public enum DockType { None, Left, Right, Top, Bottom, Fill }
	public enum DockGuide { Left, Right, Top, Bottom, Center }
}
