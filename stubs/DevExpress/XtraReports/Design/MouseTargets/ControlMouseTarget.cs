// Stand-in for DevExpress XtraReports.Design.MouseTargets (commercial, not served): only the members this project uses.
using System;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.Design.MouseTargets
{
	/// <summary>
	/// Mouse target over a report control; the attribute discards its type argument.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class MouseTargetAttribute : Attribute
	{
		public MouseTargetAttribute(Type mouseTargetType) { }
	}

	public class ControlMouseTarget
	{
		public ControlMouseTarget(XRControl xrControl, IServiceProvider servProvider) { XRControl = xrControl; ServiceProvider = servProvider; }
		public XRControl XRControl { get; }
		public IServiceProvider ServiceProvider { get; }

		public virtual void HandleDoubleClick(object sender, BandMouseEventArgs e) { }
	}
}
