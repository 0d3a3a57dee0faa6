/*
 * Shows and edits a print report for a database object, built on UiPrintReportControl. When the
 * source grid holds a database set, the constructor records the IDs of its focused, selected and
 * listed rows. The edit, filter and designer hooks each call the base step first and then persist
 * the layout through SaveReport. SaveReport stores the layout as UTF-8 text on the template and
 * saves the container's default view.
 */
using System.Linq;
using System.Text;
using System.Windows;
using Worm.Authentication;
using Worm.Ui.Core;
using Worm.Ui.Core.Reports;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.Helpers;
using DevExpress.XtraReports.UI;


namespace Worm.Ui.Wpf.UiControls
{
    internal sealed class UiDbObjectReportControl : UiPrintReportControl
    {

        #region Construcotrs
        public UiDbObjectReportControl() { }

        /// <summary>
        /// This overload builds its content at once; the other public constructors leave
        /// CreateContent to the caller.
        /// </summary>
        public UiDbObjectReportControl(UiElement uiPrintReport, object obj,  bool isPreview, UiDataGridControlBase sourceGrid = null)
            : base(uiPrintReport, obj, isPreview)
        {
            // IDs are captured only when the grid's items are an IDbSet, so every row can be cast
            // to IDbObject; otherwise all three ID properties keep their defaults.
            if (sourceGrid?.ItemsSource is IDbSet)
            {
                SourceFocusedId = ((IDbObject)sourceGrid.FocusedRow).Id;
                SourceSelectedIds = sourceGrid.SelectedRows.Cast<IDbObject>().Select(sr => sr.Id).ToArray();
                SourceItemsIds = sourceGrid.ItemsSource.Cast<IDbObject>().Select(sr => sr.Id).ToArray();
            }

            CreateContent();
        }

        public UiDbObjectReportControl(UiElement uiPrintReport, object obj, bool isPreview)
            : base(uiPrintReport, obj, isPreview) { }
        #endregion
        public override void CreateContent()
        {
            // Bars are loaded last because LoadBars expects the bar manager that
            // CreateUiDbObjectPrintReport has just filled.
            base.CreateContent();

            Content = CreateUiDbObjectPrintReport();

            LoadBars();
        }

        #region Properties


        private UiDbObjectReport UiDbObjectReport => UiBasePrintReport as UiDbObjectReport;

        public int SourceFocusedId { get; }

        public int[] SourceSelectedIds { get; set; }

        public int[] SourceItemsIds { get; set; }


        /// <summary>
        /// Editing depends on the logged-in user holding Edit rights on the report designer
        /// permission.
        /// </summary>
        protected override bool CanEdit { get { return Authentication.Session.LoggedUser.HasAccess(SystemPermission.ReportDesigner, AccessRights.Edit); } }


        #endregion

        #region Methods
        private UIElement CreateUiDbObjectPrintReport()
        {
            CreateUiPrintReport();

            // Extra report features are added only when a data source is already attached.
            if (XReport.DataSource != null)
                ReportHelper.AddFeaturesCf(XReport);

            // The document preview is placed inside the bar manager, and the bar manager itself
            // becomes the control's content.
            UiBarManager.Child = DocumentPreview;

            return UiBarManager;
        }

        protected override bool EditDataSet()
        {
            // A failed base edit stops here, so the data source and model are only rebuilt after a
            // successful edit.
            if (!base.EditDataSet())
                return false;

            SetDataSource();
            CreateModel();

            return true;
        }



        public override void SetDataSource()
        {
            WaitWindow.BeginLongOperation("Ładowanie danych", false);
            // The control's DataContext becomes the report's data source, and the page buttons are
            // then updated to match the new data.
            XReport.DataSource = DataContext;
            SetPageButtonsActivity();
            WaitWindow.EndLongOperation();
        }

        protected override void DesignerFormFormClosed(object sender, System.EventArgs ea)
        {
            base.DesignerFormFormClosed(sender, ea);
            SaveReport();
        }

        protected override void EditParameterFilters()
        {
            base.EditParameterFilters();
            SaveReport();
        }

        protected override bool SetFilters()
        {
            // In preview mode the layout is saved even when the base filter step fails; outside
            // preview a failure returns false without saving.
            if (!base.SetFilters() && !IsPreviewMode)
                return false;

            SaveReport();

            return true;
        }

        protected override void SaveReport()
        {
            using (var layoutStream = new System.IO.MemoryStream())
            {
                // The layout is serialised into memory and then decoded as UTF-8, so LayoutData
                // holds the report's layout as text.
                XReport.SaveLayout(layoutStream);
                layoutStream.Position = 0;
                UiDbObjectReport.LayoutData = Encoding.UTF8.GetString(layoutStream.ToArray());
                layoutStream.Close();
            }

            // The template's container view is saved after LayoutData changes, so the stored view
            // includes the new layout.
            TemplateHelper.SaveDefaultView(UiDbObjectReport.Container);

            OnViewChangesSaved();
        }

        #endregion
    }
}
