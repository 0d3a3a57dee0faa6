// Stand-in for DevExpress XtraReports.UserDesigner (commercial, not served): only the members this project uses.
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.UserDesigner
{
	public enum ReportState { None, Opened, Changed, Saved }

	public interface IDesignForm
	{
		void OpenReport(XtraReport report);
	}
}
