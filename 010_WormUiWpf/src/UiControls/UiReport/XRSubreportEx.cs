/*
 * Extends the DevExpress report designer for subreports. XRSubreportEx adds a UseRootDataSource
 * flag, its designer adds a smart-tag item that edits the flag, and MyMouseTarget opens a nested
 * report designer on double-click, creating an empty report source first when there is none.
 */
using DevExpress.XtraReports.Design;
using DevExpress.XtraReports.Design.MouseTargets;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.UserDesigner;
using Worm.Ui.Core;
using Worm.Ui.Core.Reports;
using System;
using System.ComponentModel.Design;
using System.Windows;

namespace Worm.Ui.Wpf.UiControls.UiReport
{
    /// <summary>
    /// Routes designer mouse handling for this control through MyMouseTarget.
    /// </summary>
    [MouseTarget(typeof(MyMouseTarget))]
    public class XRSubreportExDesigner : DevExpress.XtraReports.Design.XRSubreportDesigner
    {
        public XRSubreportExDesigner()
        {
        }

        protected override void RegisterActionLists(DesignerActionListCollection list)
        {
            base.RegisterActionLists(list);
            // The base smart-tag actions come first, then the item for UseRootDataSource.
            list.Add(new XRSubReportExDesignerActionList(this));
        }
    }

    public class XRSubReportExDesignerActionList : DevExpress.XtraReports.Design.XRSubReportDesignerActionList
    {
        public bool UseRootDataSource
        {
            // Both accessors cast the designed component and throw if it is not an XRSubreportEx.
            get => ((XRSubreportEx)this.Component).UseRootDataSource;
            set => ((XRSubreportEx)this.Component).UseRootDataSource = value;
        }
        public XRSubReportExDesignerActionList(DevExpress.XtraReports.Design.XRControlDesigner designer)
            : base(designer)
        {
        }

        protected override void FillActionItemCollection(DesignerActionItemCollection actionItems)
        {
            base.FillActionItemCollection(actionItems);
            base.AddPropertyItem(actionItems, "UseRootDataSource", nameof(UseRootDataSource));
        }
    }
    public class MyMouseTarget : ControlMouseTarget
    {
        public MyMouseTarget(XRControl xrControl, IServiceProvider servProvider)
            : base(xrControl, servProvider)
        {
        }
        public override void HandleDoubleClick(object sender, DevExpress.XtraReports.Design.BandMouseEventArgs e)
        {
            var reportHolder = this.XRControl as XRSubreportEx;
            // Double-clicks on other control types do nothing.
            if (reportHolder == null)
            {
                return;
            }
            if (reportHolder.ReportSource == null)
            {
                // The new empty report is stored on the control, so it stays after the designer
                // closes.
                reportHolder.ReportSource = new XtraReport();
            }
            // The designer is modal and edits the ReportSource object in place; the form is
            // disposed once it closes.
            using (var designForm = new XRDesignForm())
            {
                designForm.OpenReport(reportHolder.ReportSource);
                designForm.ShowDialog();
            }
        }


    }

    /// <summary>
    /// A subreport whose smart tag can make it print with the main report's data source
    /// (UseRootDataSource) instead of its own.
    /// </summary>
    [System.ComponentModel.Designer(typeof(XRSubreportExDesigner))]
    public class XRSubreportEx : XRSubreport
    {
        public bool UseRootDataSource { get; set; }
    }
}
