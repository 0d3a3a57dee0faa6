/*
 * Shows a report whose data comes from several separately loaded data sets, merged into one
 * System.Data.DataSet and bound to the report. The constructor builds the content: base content
 * first, then the document preview wrapped in the bar manager, then the toolbar buttons. Applying
 * pre-filters and editing the data set both reload the data and rebuild the model. Editing the
 * data set also signals that the view has changed. Saving the view saves the report and then
 * raises the saved event.
 */
using System.Data;
using System.Windows;
using Worm.Authentication;
using Worm.Ui.Core;
using Worm.Ui.Core.Reports;
using Worm.Ui.Wpf.Forms;
using DataSet = Worm.Ui.Core.Reports.DataSet;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace Worm.Ui.Wpf.UiControls
{
    public sealed class UiQueryReportControl : UiPrintReportControl, IReportControl
    {
        public UiQueryReportControl(UiElement uiPrintReport, object obj, bool isPreview) : base(uiPrintReport, obj, isPreview)
        {
            CreateContent();
        }

        public override void CreateContent()
        {
            base.CreateContent();
            Content = CreateUiQueryPrintReport();
            LoadBars();
        }

        /// <summary>
        /// Returns null because the data is bound straight to XReport in SetDataSource.
        /// </summary>
        public override object DataSource => null;

        /// <summary>
        /// Editing needs Design rights on the permission of the report's container.
        /// </summary>
        protected override bool CanEdit => Session.LoggedUser.HasTemplateAccess(UiPrintReport.Container.Permission, AccessRights.Design);

        /// <summary>
        /// Each read returns a new, empty table.
        /// </summary>
        public DataTable DataTable => new DataTable();

        public string Description
        {
            get => UiPrintReport.ReportDescription;
            set => UiPrintReport.ReportDescription = value;
        }

        public string ShortDescription
        {
            get => UiPrintReport.ShortDescription;
            set => UiPrintReport.ShortDescription = value;
        }

        /// <summary>
        /// Null when UiBasePrintReport is not a UiPrintReport.
        /// </summary>
        public new UiPrintReport UiPrintReport => UiBasePrintReport as UiPrintReport;

        public override void SetDataSource(System.Collections.Generic.ICollection<UiFilter> uiPreFiltres)
        {
            base.SetDataSource(uiPreFiltres);
            SetDataSource();
            CreateModel();
        }

        private UIElement CreateUiQueryPrintReport()
        {
            CreateUiPrintReport();
            // The preview becomes the bar manager's child, so the toolbar is laid out around it.
            UiBarManager.Child = DocumentPreview;
            return UiBarManager;
        }

        protected override bool EditDataSet()
        {
            if (!base.EditDataSet())
            {
                return false;
            }
            SetDataSource();
            CreateModel();
            OnViewHasChanged();

            return true;
        }

        public override void LoadBars()
        {
            // The save-view button is offered only outside preview mode and when the view may be
            // modified.
            if(!IsPreviewMode && CanModifyView)
                SaveViewButton = UiBarManager.AddButton<SaveViewBarButtonItem>("Zapisz widok ", CategoryName, SaveView, "saveView", "Zapisuje ustawienia aktualnego widoku", null, DevExpress.Xpf.Bars.BarItemDisplayMode.ContentAndGlyph, "Operacje użytkownika");
            if (Session.LoggedUser.HasAccess(SystemPermission.REPORT, AccessRights.View))
                CreateDataSetButton();
            // The base buttons go after this control's own buttons, and the pre-filters are
            // created last.
            base.LoadBars();
            CreatePreFilters();
        }

        public override void SaveView()
        {
            SaveReport();
            OnViewChangesSaved();
        }

        public override void SetDataSource()
        {
            WaitWindow.BeginLongOperation("Ładowanie danych");
            var wholeDataSet = new System.Data.DataSet("RaportDataSet");
            // Each data set is queried on its own and every result is logged. A failed table is
            // left out, so if one of three data sets fails, the report gets two tables.
            foreach (DataSet dataSet in DataSets)
            {
                Result result = new Result();
                DataTable dataSourceTable = dataSet.GetTable(result);               
                Log.Add(result);
                if(result.Succeed)
                {
                    wholeDataSet.Tables.Add(dataSourceTable);
                }

            }
            try
            {
                // The data member is saved as a string before DataSource is cleared and restored
                // after the new set is bound, so the report keeps the same table name. Setting
                // null first forces a rebind.
                string dataMember = XReport.DataMember.Clone().ToString();
                XReport.DataSource = null;
                XReport.DataSource = wholeDataSet;
                XReport.DataMember = dataMember;
            }
            catch (System.Exception ex)
            {
                // Binding errors are logged, not thrown, so EndLongOperation still runs.
                Log.Add(new Result().AddError(ex));
            }
            SetPageButtonsActivity();
            WaitWindow.EndLongOperation();
        }

        public override void Refresh()
        {
            // Rebuilds only the model and does not reload data.
            CreateModel();
        }

        protected override void DesignReport()
        {
            base.DesignReport();
            // Only a design that ended in the saved state marks the view as changed.
            if (ReportState == DevExpress.XtraReports.UserDesigner.ReportState.Saved)
                OnViewHasChanged();
        }


    }
}
