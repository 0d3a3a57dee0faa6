// Stand-in for DevExpress Utils (commercial, not served): only the members this project uses.
namespace DevExpress.Utils
{
	public enum DefaultBoolean { True, False, Default }
}
