// Stand-in for DevExpress XtraReports.UserDesigner's design form (commercial, not served): a plain form that holds the report it opens.
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.UserDesigner
{
	public class XRDesignForm : System.Windows.Forms.Form, IDesignForm
	{
		public XtraReport Report { get; private set; }

		public void OpenReport(XtraReport report)
		{
			Report = report;
		}
	}
}
