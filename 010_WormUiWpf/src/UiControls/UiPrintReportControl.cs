/*
 * Shows an XtraReport in a document preview control, builds a toolbar for printing, exporting,
 * emailing, zooming and paging, and lets editable subclasses open a report designer and a filter
 * editor. CreateUiPrintReport is the main entry: it restores a saved layout, runs the filter
 * dialog when needed, binds data, attaches script references and generates the document through
 * CreateModel. Report parameters are kept in step with the parameter filters by
 * CreateXReportParameters, which runs whenever filters are set or edited. The layout goes both
 * ways as a UTF-8 string: LoadLayout reads it from LayoutData and GetLayoutData writes it back, so
 * templates and the designer round-trip the same report.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using Worm.Features;
using Worm.Scripting;
using Worm.Ui.Core;
using Worm.Ui.Core.Reports;
using Worm.Ui.Wpf.Controls;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.Helpers;
using Worm.Ui.Wpf.Reports;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.DocumentViewer;
using DevExpress.Xpf.Printing;
using DevExpress.Xpf.Reports.UserDesigner;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.UserDesigner;

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>
    /// Base class for report views that render a single lazily created XtraReport in a lazily
    /// created preview control; subclasses decide whether design and filter editing are offered
    /// through CanEdit.
    /// </summary>
    public abstract class UiPrintReportControl : UiAnalysisReportControl
    {
        /// <summary>
        /// Holds the state the designer reported when it was last unloaded, whether or not the
        /// layout was saved.
        /// </summary>
        protected ReportState ReportState;
        private BarButtonItem _btnZoomOut;
        private BarButtonItem _btnZoomIn;
        private BarButtonItem _btnFirstPage;
        private BarButtonItem _btnPrevPage;
        private BarButtonItem _btnNextPage;
        private BarButtonItem _btnLastPage;
        /// <summary>
        /// Stays false until LoadBars has assigned every navigation and zoom button, so the
        /// activity methods never touch unassigned button fields.
        /// </summary>
        private bool _barsCreated;
        /// <summary>
        /// Upper and lower bounds that SetZoomButtonsActivity compares against the preview's
        /// ZoomFactor.
        /// </summary>
        private const double MaxZoom = 800;
        private const double MinZoom = 10;
        private DocumentPreviewControl _documentPreview;
        private static string[] _excludedReportReferences;
        private XtraReport _xReport;

        static UiPrintReportControl()
        {
            new Link();
        }

        protected UiPrintReportControl()
        {
        }

        protected UiPrintReportControl(UiElement uiPrintReport, object obj, bool isPreview) : base(uiPrintReport, obj, isPreview)
        {
            // The bar manager created here is filled with buttons only later, in LoadBars.
            UiBarManager = new UiBarManager();
        }

        /// <summary>
        /// The preview control is created on first access and reused afterwards, so every command
        /// and event subscription targets the same instance.
        /// </summary>
        protected DocumentPreviewControl DocumentPreview => _documentPreview ?? (_documentPreview = new UiDocumentPreviewControl());

        private XtraReport Model
        {
            // Yields null both before any document is assigned and when the assigned source is not
            // an XtraReport; several methods use that null to mean "nothing generated yet".
            get => DocumentPreview.DocumentSource as XtraReport;
            set => DocumentPreview.DocumentSource = value;
        }

        public static string[] ExcludedReportReferences
        {
            // Never returns null: when nothing was assigned, each read gets a new empty array, so
            // callers can enumerate it directly.
            get => _excludedReportReferences ?? new string[] { };
            set => _excludedReportReferences = value;
        }

        /// <summary>
        /// The report is created once with hundredths-of-an-inch units and A4 paper; a layout
        /// loaded later may overwrite these settings.
        /// </summary>
        protected XtraReport XReport => 
            _xReport ?? (_xReport = new XtraReport { ReportUnit = ReportUnit.HundredthsOfAnInch, PaperKind = PaperKind.A4 });

        protected UiBasePrintReport UiBasePrintReport => UiBaseReport as UiBasePrintReport;

        /// <summary>
        /// False here, so the design and filter-editing buttons appear only in subclasses that
        /// override this.
        /// </summary>
        protected virtual bool CanEdit => false;

        protected void CreateUiPrintReport()
        {
            var layoutData = UiBasePrintReport.LayoutData;
            // An empty layout leaves the default A4 report as it is.
            if(!string.IsNullOrEmpty(layoutData))
                LoadLayout(layoutData);

            var setFiltersCompleted = true;
            // The filter dialog runs only in preview mode or when parameter filters exist;
            // otherwise data is bound at once and filters count as completed.
            if (IsPreviewMode || ParameterFilters.Any())
            {
                WaitWindow.ResetLongOperations();
                setFiltersCompleted = SetFilters();
                if (setFiltersCompleted)
                    SetDataSource();
            }
            else
                SetDataSource();

            // When the filters are not completed, for example because the dialog was cancelled,
            // nothing below runs: no script references are set and no document is generated.
            if (!setFiltersCompleted)
                return;

            // Enumerating the lazy reference list here is also when the reference directory is
            // actually scanned.
            XReport.ScriptReferences = GetScriptReferences().ToArray();
            if (XReport.DataSource != null)
            {
                // Distinct is lazy, so this de-duplication is evaluated again each time the
                // handler below loops over the bindings.
                var bindings = ReportHelper.GetFeaturesBindings(XReport).Distinct();
                XReport.DataSourceRowChanged += (sender, args) =>
                {
                    var report = (XtraReport)sender;
                    foreach (string binding in bindings)
                    {
                        var row = (IDbObject)report.GetCurrentRow();
                        // An empty binding means the current row itself is used; any other binding
                        // is read as a member value from the row.
                        object obj = string.IsNullOrEmpty(binding) ? (object)row : TypeHelper.GetMemberValue(row, binding);
                        var featured = obj as IFeaturable;
                        if (featured != null)
                            foreach (
                                var feature in
                                featured.Features.Definitions.Select(def => featured.Features[def]))
                        {
                        }
                    }
                };
            }
            // CreateModel runs last, so generation sees the layout, the parameters, the data
            // source and the script references set above.
            CreateModel();
        }

        private void LoadLayout(string layoutData)
        {
            // Decodes the layout as UTF-8, the same encoding GetLayoutData uses to produce it.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(layoutData)))
            {
                XReport.LoadLayout(stream);
                stream.Close();
            }
        }

        /// <summary>
        /// The list is built lazily: the system library from the runtime directory comes first,
        /// then every DLL found anywhere under the configured references folder.
        /// </summary>
        private static IEnumerable<string> GetScriptReferences()
        {
            string runtimeDirectory = RuntimeEnvironment.GetRuntimeDirectory();
            yield return runtimeDirectory + "System.Core.dll";
            string path = GlobalSettings.ReportReferencesPath;
            var files = Directory.GetFiles(path, "*.dll", SearchOption.AllDirectories);
            // Exclusions are names relative to the references folder, combined into full paths.
            // With folder "C:\refs" and exclusion "A.dll", only "C:\refs\A.dll" is dropped; a file
            // in a subfolder is dropped only if the exclusion includes that subfolder. Except uses
            // the default string comparer, which is case-sensitive, and it also removes duplicate
            // paths.
            var excluded = ExcludedReportReferences.Select(ex => Path.Combine(path, ex));
            foreach (string file in files.Except(excluded))
            {
                yield return file;
            }
            yield break;
        }

        public override void LoadBars()
        {
            // All buttons share CategoryName; the print, quick-print and page-setup buttons simply
            // run the matching preview commands.
            UiBarManager.AddButton("Drukuj...", CategoryName, () =>
            { DocumentPreview.PrintCommand.Execute(null); },
                "PrintDialog_16x16", "Otwiera okno z filtrami wydruku");

            UiBarManager.AddButton("Szybki wydruk", CategoryName, () =>
            { DocumentPreview.PrintDirectCommand.Execute(null); }, "print",
                displayMode: BarItemDisplayMode.ContentAndGlyph);

            UiBarManager.AddButton("Ustawienia strony...", CategoryName,
                () =>
                { DocumentPreview.PageSetupCommand.Execute(null); }, "PageSetup_16x16");

            // Each navigation and zoom handler runs a preview command and then recomputes which
            // buttons stay enabled.
            UiBarManager.AddButton("Skaluj", CategoryName, Scale, "Scaling_16x16");

            _btnZoomOut = UiBarManager.AddButton("Zmniejsz", CategoryName, ZoomOut, "ZoomOut_16x16");
            _btnZoomIn = UiBarManager.AddButton("Powiększ", CategoryName, ZoomIn, "ZoomIn_16x16");
            _btnFirstPage = UiBarManager.AddButton("Pierwsza strona", CategoryName, FirstPage, "First_16x16");
            _btnPrevPage = UiBarManager.AddButton("Poprzednia strona", CategoryName, PrevPage, "Prev_16x16");
            _btnNextPage = UiBarManager.AddButton("Następna strona", CategoryName, NextPage, "Next_16x16");
            _btnLastPage = UiBarManager.AddButton("Ostatnia strona", CategoryName, LastPage, "Last_16x16");

            CreateExportMenu();

            CreateEmailMenu();

            // Refresh regenerates the document from the current report without running the filter
            // dialog again.
            UiBarManager.AddButton("Odśwież", CategoryName, CreateModel, "refresh");

            if (CanEdit)
            {
                UiBarManager.AddButton("Projektuj", CategoryName, DesignReport, "reportDesigner",
                    "Otwiera projektanta raportów", displayMode: BarItemDisplayMode.ContentAndGlyph);

                UiBarManager.AddButton("Edytuj filtry", CategoryName, EditParameterFilters,
                    "paramEdit", "Otwiera okno edycji filtrów raportu",
                    displayMode: BarItemDisplayMode.ContentAndGlyph);
            }
            // Reruns the filter dialog and, only if it completes, rebinds data and regenerates the
            // document.
            UiBarManager.AddButton("Wprowadź filtry", CategoryName, () =>
            {
                if (!SetFilters())
                    return;

                SetDataSource();
                CreateModel();
            }, "paramSet", displayMode: BarItemDisplayMode.ContentAndGlyph);

            UiBarManager.AddButton("Właściwości raportu...", CategoryName, () =>
            {
                ShowSettingsWindow(new DescriptionEditControl(ControlTemplate.Container, false), "Właściwości raportu");
            }, "columnChooser", displayMode: BarItemDisplayMode.ContentAndGlyph);
            
            // The flag is set only after all six navigation and zoom buttons exist, and the two
            // calls that follow set their initial enabled state.
            _barsCreated = true;

            SetPageButtonsActivity();
            
            SetZoomButtonsActivity();

            base.LoadBars();
        }

        private void CreateExportMenu()
        {
            // Export formats are passed to the preview's export command as format-name strings.
            UiBarManager.AddButton("Eksportuj", "Export_16x16", new[]
            {
                new ActionEx(() => DocumentPreview.ExportCommand.Execute("Pdf"), "Plik PDF", "ExportToPDF_16x16"),
                new ActionEx(() => DocumentPreview.ExportCommand.Execute("Htm"), "Plik HTML", "ExportToHTML_16x16"),
                new ActionEx(() => DocumentPreview.ExportCommand.Execute("Mht"), "Plik MHT", "ExportToMHT_16x16"),
                new ActionEx(() => DocumentPreview.ExportCommand.Execute("Rtf"), "Plik RTF", "ExportToRTF_16x16"),
                new ActionEx(() => DocumentPreview.ExportCommand.Execute("Xls"), "Plik XLS", "ExportToXLS_16x16"),
                new ActionEx(() => DocumentPreview.ExportCommand.Execute("Xlsx"), "Plik XLSX", "ExportToXLSX_16x16"),
                new ActionEx(() => DocumentPreview.ExportCommand.Execute("Csv"), "Plik CSV", "ExportToCSV_16x16"),
                new ActionEx(() => DocumentPreview.ExportCommand.Execute("Txt"), "Plik tekstowy", "ExportToText_16x16"),
                new ActionEx(() => DocumentPreview.ExportCommand.Execute("Image"), "Obraz", "ExportToImage_16x16"),
                new ActionEx(() => DocumentPreview.ExportCommand.Execute("Xps"), "Plik XPS", "ExportToXPS_16x16"),
            }, CategoryName, BarItemDisplayMode.ContentAndGlyph);
        }

        private void CreateEmailMenu()
        {
            // Email sending passes ExportFormat enum values instead of the strings used by the
            // export menu.
            UiBarManager.AddButton("Email", "SendFile", new[]
            {
                new ActionEx(() => DocumentPreview.SendCommand.Execute(ExportFormat.Pdf), "Plik PDF", "SendPdf"),
                new ActionEx(() => DocumentPreview.SendCommand.Execute(ExportFormat.Mht), "Plik MHT", "SendMht"),
                new ActionEx(() => DocumentPreview.SendCommand.Execute(ExportFormat.Rtf), "Plik RTF", "SendRtf"),
                new ActionEx(() => DocumentPreview.SendCommand.Execute(ExportFormat.Xls), "Plik XLS", "SendXls"),
                new ActionEx(() => DocumentPreview.SendCommand.Execute(ExportFormat.Xlsx), "Plik XLSX", "SendXlsx"),
                new ActionEx(() => DocumentPreview.SendCommand.Execute(ExportFormat.Csv), "Plik CSV", "SendCsv"),
                new ActionEx(() => DocumentPreview.SendCommand.Execute(ExportFormat.Txt), "Plik tekstowy", "SendTxt"),
                new ActionEx(() => DocumentPreview.SendCommand.Execute(ExportFormat.Image), "Obraz", "SendGraphic"),
            }, CategoryName, BarItemDisplayMode.ContentAndGlyph);
        }

        /// <summary>
        /// Page button state depends on page count and current page, so it is read again after
        /// scaling.
        /// </summary>
        private void Scale()
        {
            DocumentPreview.ScaleCommand.Execute(null);
            SetPageButtonsActivity();
        }

        private void LastPage()
        {
            DocumentPreview.LastPageCommand.Execute(null);
            SetPageButtonsActivity();
        }

        private void NextPage()
        {
            DocumentPreview.NextPageCommand.Execute(null);
            SetPageButtonsActivity();
        }

        private void PrevPage()
        {
            DocumentPreview.PreviousPageCommand.Execute(null);
            SetPageButtonsActivity();
        }

        private void FirstPage()
        {
            DocumentPreview.FirstPageCommand.Execute(null);
            SetPageButtonsActivity();
        }

        private void ZoomIn()
        {
            DocumentPreview.ZoomInCommand.Execute(null);
            SetZoomButtonsActivity();
        }

        private void ZoomOut()
        {
            DocumentPreview.ZoomOutCommand.Execute(null);
            SetZoomButtonsActivity();
        }

        protected void SetPageButtonsActivity()
        {
            if (!_barsCreated)
                return;

            // With no report or a single page, all four navigation buttons are disabled.
            if (Model == null || DocumentPreview.PageCount < 2)
            {
                _btnLastPage.IsEnabled = _btnNextPage.IsEnabled = _btnPrevPage.IsEnabled = _btnFirstPage.IsEnabled = false;
                return;
            }

            // Example: page 1 of 5 disables First and Previous, page 5 of 5 disables Next and
            // Last, and page 3 of 5 enables all four. The first-page test comes first.
            if (DocumentPreview.CurrentPageNumber == 1)
            {
                _btnFirstPage.IsEnabled = _btnPrevPage.IsEnabled = false;
                _btnNextPage.IsEnabled = _btnLastPage.IsEnabled = true;
            }
            else if (DocumentPreview.PageCount == DocumentPreview.CurrentPageNumber)
            {
                _btnFirstPage.IsEnabled = _btnPrevPage.IsEnabled = true;
                _btnNextPage.IsEnabled = _btnLastPage.IsEnabled = false;
            }
            else
            {
                _btnFirstPage.IsEnabled = _btnPrevPage.IsEnabled =
                    _btnNextPage.IsEnabled = _btnLastPage.IsEnabled = true;
            }
        }

        private void SetZoomButtonsActivity()
        {
            if (Model == null || !_barsCreated)
                return;

            // Example: at 800 only zoom-in is disabled, at 100 both are enabled, and at 10 only
            // zoom-out is disabled. At either limit the opposite button keeps its previous state,
            // and a factor outside the range changes nothing.
            if (Math.Abs(DocumentPreview.ZoomFactor - MaxZoom) < double.Epsilon)
            {
                _btnZoomIn.IsEnabled = false;
            }
            else if (DocumentPreview.ZoomFactor < MaxZoom && DocumentPreview.ZoomFactor > MinZoom)
            {
                _btnZoomIn.IsEnabled = true;
                _btnZoomOut.IsEnabled = true;
            }
            else if (Math.Abs(DocumentPreview.ZoomFactor - MinZoom) < double.Epsilon)
            {
                _btnZoomOut.IsEnabled = false;
            }
        }
        
        /// <summary>
        /// Refreshes the template properties first so that the current layout is written into
        /// LayoutData before the container is saved as a user template.
        /// </summary>
        protected virtual void SaveReport()
        {
            SetUiTemplateProperties();
            var container = UiBasePrintReport.Container;
            TemplateHelper.SaveUserTemplate(container, container.Name, ParentForm);
        }

        public override void SetUiTemplateProperties()
        {
            base.SetUiTemplateProperties();

            // Runs after the base update so that LayoutData ends up holding the report's current
            // serialized layout.
            UiBasePrintReport.LayoutData = GetLayoutData();
        }

        private string GetLayoutData()
        {
            using (var stream = new MemoryStream())
            {
                XReport.SaveLayout(stream);
                // ToArray copies the whole buffer no matter where the position is; the result is
                // decoded as UTF-8 to match LoadLayout.
                stream.Position = 0;
                var layoutData = Encoding.UTF8.GetString(stream.ToArray());
                stream.Close();

                return layoutData;
            }
        }

        protected virtual void DesignReport()
        {
            var designer = new UiReportDesigner();
            // Without a data source, the designer is not opened and no wait window is shown.
            if (XReport.DataSource == null)
                return;
            WaitWindow.BeginLongOperation("Otwieranie projektanta raportu", false);
            string fileName = GetReportFileName(UiBasePrintReport.Name);
            // The layout is saved to a temporary file and loaded back as a separate report, so the
            // designer edits a copy while XReport stays unchanged until a save is applied on
            // close.
            XReport.SaveLayout(fileName);
            var report = XtraReport.FromFile(fileName, true);
            try
            {
                // A data source the copy cannot accept is logged, and the designer opens anyway.
                report.DataSource = XReport.DataSource;
            }
            catch (Exception ex)
            {
                Log.Add(new Result().AddError(ex), false, true, false);
            }
            
            report.DataSourceSchema = "";
            report.Tag = true;

            // The unloaded handler uses the temporary file name stored below to pick up a saved
            // layout.
            designer.Unloaded += DesignerFormFormClosed;

            designer.TempFileName = fileName;
            designer.OpenDocument(report);

            WaitWindow.EndLongOperation();

            designer.ShowWindow(this);
        }
        private static string GetReportFileName(string reportName)
        {
            // Builds a name from the report name, an underscore, the first 8 hex digits of a new
            // GUID and ".repx", placed in the TEMP folder. Example: report "Sales/Q1" gives
            // something like "Sales_Q1_1a2b3c4d.repx", because each invalid file-name character
            // becomes '_'.
            var rootDir = Environment.GetEnvironmentVariable("TEMP");
            var fileName = reportName + "_" + Guid.NewGuid().ToString().Substring(0, 8) + ".repx";
            foreach (var invalidChar in Path.GetInvalidFileNameChars())
                fileName = fileName.Replace(invalidChar, '_');
            return Path.Combine(rootDir, fileName);
        }

        protected virtual void DesignerFormFormClosed(object sender, EventArgs ea)
        {
            var designer = sender as UiReportDesigner;
            if (designer == null)
                return;
            ReportState = designer.ReportState;
            // The layout is reloaded only when the designer reports Saved and the temporary file
            // still exists; otherwise the file is left in place and the report is unchanged.
            if (ReportState != ReportState.Saved || !File.Exists(designer.TempFileName))
                return;
            // The saved layout replaces XReport's layout, the temporary file is deleted and the
            // document is generated again.
            XReport.LoadLayout(designer.TempFileName);
            File.Delete(designer.TempFileName);
            CreateModel();
        }

        protected virtual void EditParameterFilters()
        {
            var editor = new FilterEditorWindow(WindowHost.Instance, UiBaseReport.ParameterFilters)
            {
                Owner = WindowHost.Instance
            };
            editor.ShowDialog();
            // Only an accepted dialog replaces the filters, and the report parameters are then
            // rebuilt to match the new set.
            if (editor.DialogResult == true)
            {
                OnViewHasChanged();
                UiBaseReport.ParameterFilters = editor.Filters;
                CreateXReportParameters();
            }
        }

        protected override bool SetFilters()
        {
            // In preview mode the base filter dialog is skipped and filters count as completed; in
            // both cases the report parameters are synced afterwards.
            bool filtersCompleted = IsPreviewMode ? true : base.SetFilters();
            if (!filtersCompleted)
                return false;

            CreateXReportParameters();
            return true;
        }

        private void CreateXReportParameters()
        {

            // Filters are first de-duplicated with UiFilterBindingComparer, so two filters it
            // considers equal produce only one set of parameters.
            var parameterFilters = ParameterFilters.Distinct(new UiFilterBindingComparer()).ToArray();
            // Adds hidden parameters for bindings that have none yet. ToArray fixes the selection
            // first, because the Where test reads the very parameter collection this loop adds to.
            foreach (var up in parameterFilters.Where(up => XReport.Parameters.Cast<Parameter>().All(rp => rp.Name != up.Binding)).ToArray())
            {
                var ff = up.CreatePreFilter();
                // A filter whose CreatePreFilter returns null gets no parameters, and the next
                // loop then skips it as well.
                if (ff == null)
                    continue;
                var expType = ff.FieldType;
                XReport.Parameters.Add(new Parameter { Name = up.Binding, Description = up.Description, Visible = false, Type = expType, Value = up.ExpressionArguments });
                // Selected-value and full-data-source filters also get a string parameter named
                // after the binding plus "_Title", which holds the display value. Binding "Client"
                // gives "Client" and "Client_Title".
                if (up.ValuesType == ValuesType.SelectedValue || up.ValuesType == ValuesType.FullDataSource)
                    XReport.Parameters.Add(new Parameter { Name = up.Binding + "_Title", Description = up.Description + "_Etykieta", Visible = false, Type = typeof(string), Value = up.DisplayValue });
            }
            // Sets values on every parameter that matches a binding, including parameters added
            // just above and parameters that came from a loaded layout.
            foreach (var up in parameterFilters.Where(up => XReport.Parameters.Cast<Parameter>().Any(rp => rp.Name == up.Binding)))
            {
                ReportHelper.SetXtraParamValue(XReport, up);
            }
            // Removes parameters that match no binding, either directly or after removing
            // "_Title". With binding "Client", both "Client" and "Client_Title" stay and "Old" is
            // removed. ToArray allows removal while iterating.
            foreach (Parameter rp in XReport.Parameters.Cast<Parameter>().Where(rp => parameterFilters.All(up => up.Binding != rp.Name && up.Binding != rp.Name.Replace("_Title", ""))).ToArray())
                XReport.Parameters.Remove(rp);
        }

        protected void CreateModel()
        {
            WaitWindow.BeginLongOperation("Generowanie raportu", false);
            // When a document already exists, the page handler is detached before being attached
            // again below, so it stays subscribed only once, and the report's layout is reloaded
            // from its own serialized form.
            if(Model!=null)
            {
                DocumentPreview.CurrentPageNumberChanged -= PageNumberChanged;
                LoadLayout(GetLayoutData());
            }
            Model = XReport;

            DocumentPreview.CurrentPageNumberChanged += PageNumberChanged;
            // Every regeneration resets the zoom to page width.
            DocumentPreview.ZoomMode = ZoomMode.PageWidth;
            try
            {
                // Generation errors are logged instead of thrown, so the wait window is always
                // closed below.
                Model.CreateDocument(false);
            }
            catch (Exception ex)
            {
                Log.Add(new Result().AddError(ex), false, true, false);
            }

            WaitWindow.EndLongOperation();
        }

        private void PageNumberChanged(object sender, RoutedEventArgs e)
        {
            SetPageButtonsActivity();
        }

        public override void ClearDataSource()
        {
            // Both the report and the preview's current document are disposed after the base
            // cleanup.
            base.ClearDataSource();
            XReport.Dispose();
            Model?.Dispose();
        }
    }
}
