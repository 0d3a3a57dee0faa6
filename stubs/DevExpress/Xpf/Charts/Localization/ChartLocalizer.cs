// Stand-in for DevExpress Charts localization (commercial, not served): only the members this project uses.
// The string ids are the ones this project's resources translate.
using DevExpress.Utils.Localization;

namespace DevExpress.Xpf.Charts.Localization
{
	public enum ChartStringId { }

	public class ChartLocalizer : XtraLocalizer<ChartStringId> { }
}
