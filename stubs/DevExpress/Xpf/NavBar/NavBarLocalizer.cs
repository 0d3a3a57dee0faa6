// Stand-in for DevExpress NavBar localization (commercial, not served): only the members this project uses.
// The string ids are the ones this project's resources translate.
using DevExpress.Utils.Localization;

namespace DevExpress.Xpf.NavBar
{
	public enum NavBarStringId { }

	public class NavBarLocalizer : XtraLocalizer<NavBarStringId> { }
}
