/*
 * Fills a report view in one of two ways: with the elements created from the view's Container, or
 * with a single database-object report control. Both add to the layout root and return this for
 * chaining.
 */
using System;
using System.Linq;
using System.Security;
using System.Windows;
using DevExpress.Xpf.Printing;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Controls;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.Helpers;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Views
{
    public class UiReportView: UiView
    {
        public UiReportView()
        {
        }
        

        public UiReportView FillAnalysisReport(string reportName)
        {
            // Null elements are skipped. The report name argument is not read.
            foreach (var panel in CreateUiElements(Container).Where(item => item != null))
            {
                LayoutRootContent.Children.Add(panel);
            }

            return this;
        }

        public UiReportView FillDbObjectReport(UiDbObjectReport uiDbObjectReport, UiDataGridControlBase sourceGrid)
        {
            // The report control wraps the view's current Object and the grid it was opened from.
            var panel = new UiDbObjectReportControl(uiDbObjectReport, Object, false, sourceGrid);
            LayoutRootContent.Children.Add(panel);
            return this;
        }
    }
}
