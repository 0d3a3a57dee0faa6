namespace Worm.Ui.Wpf.Properties {
    internal partial class Resources {
        
        internal static string PivotGridStringId_PrintDesignerDataHeaders {
            get {
                return ResourceManager.GetString("PivotGridStringId.PrintDesignerDataHeaders", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_PrintDesignerFilterHeaders {
            get {
                return ResourceManager.GetString("PivotGridStringId.PrintDesignerFilterHeaders", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_PrintDesignerHeadersOnEveryPage {
            get {
                return ResourceManager.GetString("PivotGridStringId.PrintDesignerHeadersOnEveryPage", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_PrintDesignerHorizontalLines {
            get {
                return ResourceManager.GetString("PivotGridStringId.PrintDesignerHorizontalLines", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_PrintDesignerMergeColumnFieldValues {
            get {
                return ResourceManager.GetString("PivotGridStringId.PrintDesignerMergeColumnFieldValues", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_PrintDesignerMergeRowFieldValues {
            get {
                return ResourceManager.GetString("PivotGridStringId.PrintDesignerMergeRowFieldValues", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_PrintDesignerPageBehavior {
            get {
                return ResourceManager.GetString("PivotGridStringId.PrintDesignerPageBehavior", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_PrintDesignerPageOptions {
            get {
                return ResourceManager.GetString("PivotGridStringId.PrintDesignerPageOptions", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_PrintDesignerRowHeaders {
            get {
                return ResourceManager.GetString("PivotGridStringId.PrintDesignerRowHeaders", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_PrintDesignerUnusedFilterFields {
            get {
                return ResourceManager.GetString("PivotGridStringId.PrintDesignerUnusedFilterFields", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_PrintDesignerUsePrintAppearance {
            get {
                return ResourceManager.GetString("PivotGridStringId.PrintDesignerUsePrintAppearance", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_PrintDesignerVerticalLines {
            get {
                return ResourceManager.GetString("PivotGridStringId.PrintDesignerVerticalLines", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_RowArea {
            get {
                return ResourceManager.GetString("PivotGridStringId.RowArea", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_RowHeadersCustomization {
            get {
                return ResourceManager.GetString("PivotGridStringId.RowHeadersCustomization", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_SearchBoxText {
            get {
                return ResourceManager.GetString("PivotGridStringId.SearchBoxText", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_StatusBad {
            get {
                return ResourceManager.GetString("PivotGridStringId.StatusBad", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_StatusGood {
            get {
                return ResourceManager.GetString("PivotGridStringId.StatusGood", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_StatusNeutral {
            get {
                return ResourceManager.GetString("PivotGridStringId.StatusNeutral", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_SummaryAverage {
            get {
                return ResourceManager.GetString("PivotGridStringId.SummaryAverage", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_SummaryCount {
            get {
                return ResourceManager.GetString("PivotGridStringId.SummaryCount", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_SummaryCustom {
            get {
                return ResourceManager.GetString("PivotGridStringId.SummaryCustom", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_SummaryFilterApplyToSpecificLevel {
            get {
                return ResourceManager.GetString("PivotGridStringId.SummaryFilterApplyToSpecificLevel", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_SummaryFilterClearButton {
            get {
                return ResourceManager.GetString("PivotGridStringId.SummaryFilterClearButton", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_SummaryFilterColumnField {
            get {
                return ResourceManager.GetString("PivotGridStringId.SummaryFilterColumnField", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_SummaryFilterLabelValues {
            get {
                return ResourceManager.GetString("PivotGridStringId.SummaryFilterLabelValues", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_SummaryFilterLegendHidden {
            get {
                return ResourceManager.GetString("PivotGridStringId.SummaryFilterLegendHidden", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_SummaryFilterLegendVisible {
            get {
                return ResourceManager.GetString("PivotGridStringId.SummaryFilterLegendVisible", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_SummaryFilterMaxValueCount {
            get {
                return ResourceManager.GetString("PivotGridStringId.SummaryFilterMaxValueCount", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_SummaryFilterMaxVisibleCount {
            get {
                return ResourceManager.GetString("PivotGridStringId.SummaryFilterMaxVisibleCount", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_SummaryFilterRangeFrom {
            get {
                return ResourceManager.GetString("PivotGridStringId.SummaryFilterRangeFrom", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_SummaryFilterRangeTo {
            get {
                return ResourceManager.GetString("PivotGridStringId.SummaryFilterRangeTo", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_SummaryFilterRowField {
            get {
                return ResourceManager.GetString("PivotGridStringId.SummaryFilterRowField", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_SummaryMax {
            get {
                return ResourceManager.GetString("PivotGridStringId.SummaryMax", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_SummaryMin {
            get {
                return ResourceManager.GetString("PivotGridStringId.SummaryMin", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_SummaryStdDev {
            get {
                return ResourceManager.GetString("PivotGridStringId.SummaryStdDev", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_SummaryStdDevp {
            get {
                return ResourceManager.GetString("PivotGridStringId.SummaryStdDevp", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_SummarySum {
            get {
                return ResourceManager.GetString("PivotGridStringId.SummarySum", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_SummaryVar {
            get {
                return ResourceManager.GetString("PivotGridStringId.SummaryVar", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_SummaryVarp {
            get {
                return ResourceManager.GetString("PivotGridStringId.SummaryVarp", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_TopValueOthersRow {
            get {
                return ResourceManager.GetString("PivotGridStringId.TopValueOthersRow", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_Total {
            get {
                return ResourceManager.GetString("PivotGridStringId.Total", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_TotalFormat {
            get {
                return ResourceManager.GetString("PivotGridStringId.TotalFormat", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_TotalFormatAverage {
            get {
                return ResourceManager.GetString("PivotGridStringId.TotalFormatAverage", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_TotalFormatCount {
            get {
                return ResourceManager.GetString("PivotGridStringId.TotalFormatCount", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_TotalFormatCustom {
            get {
                return ResourceManager.GetString("PivotGridStringId.TotalFormatCustom", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_TotalFormatMax {
            get {
                return ResourceManager.GetString("PivotGridStringId.TotalFormatMax", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_TotalFormatMin {
            get {
                return ResourceManager.GetString("PivotGridStringId.TotalFormatMin", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_TotalFormatStdDev {
            get {
                return ResourceManager.GetString("PivotGridStringId.TotalFormatStdDev", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_TotalFormatStdDevp {
            get {
                return ResourceManager.GetString("PivotGridStringId.TotalFormatStdDevp", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_TotalFormatSum {
            get {
                return ResourceManager.GetString("PivotGridStringId.TotalFormatSum", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_TotalFormatVar {
            get {
                return ResourceManager.GetString("PivotGridStringId.TotalFormatVar", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_TotalFormatVarp {
            get {
                return ResourceManager.GetString("PivotGridStringId.TotalFormatVarp", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_TrendGoingDown {
            get {
                return ResourceManager.GetString("PivotGridStringId.TrendGoingDown", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_TrendGoingUp {
            get {
                return ResourceManager.GetString("PivotGridStringId.TrendGoingUp", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_TrendNoChange {
            get {
                return ResourceManager.GetString("PivotGridStringId.TrendNoChange", resourceCulture);
            }
        }
        
        internal static string PivotGridStringId_ValueError {
            get {
                return ResourceManager.GetString("PivotGridStringId.ValueError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap plugin {
            get {
                object obj = ResourceManager.GetObject("plugin", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap plusMedium {
            get {
                object obj = ResourceManager.GetObject("plusMedium", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap pointerText {
            get {
                object obj = ResourceManager.GetObject("pointerText", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap pre05 {
            get {
                object obj = ResourceManager.GetObject("pre05", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Prev_16x16 {
            get {
                object obj = ResourceManager.GetObject("Prev_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap prev03 {
            get {
                object obj = ResourceManager.GetObject("prev03", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap prev07 {
            get {
                object obj = ResourceManager.GetObject("prev07", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap PreviewForm {
            get {
                object obj = ResourceManager.GetObject("PreviewForm", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap previewPanel {
            get {
                object obj = ResourceManager.GetObject("previewPanel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap prew {
            get {
                object obj = ResourceManager.GetObject("prew", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap print {
            get {
                object obj = ResourceManager.GetObject("print", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Print_16x16 {
            get {
                object obj = ResourceManager.GetObject("Print_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap PrintDialog_16x16 {
            get {
                object obj = ResourceManager.GetObject("PrintDialog_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string PrintingStringId_AllPages {
            get {
                return ResourceManager.GetString("PrintingStringId.AllPages", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Cancel {
            get {
                return ResourceManager.GetString("PrintingStringId.Cancel", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ClosePreview {
            get {
                return ResourceManager.GetString("PrintingStringId.ClosePreview", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Collate {
            get {
                return ResourceManager.GetString("PrintingStringId.Collate", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Copies {
            get {
                return ResourceManager.GetString("PrintingStringId.Copies", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Copy {
            get {
                return ResourceManager.GetString("PrintingStringId.Copy", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_CurrentPage {
            get {
                return ResourceManager.GetString("PrintingStringId.CurrentPage", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_CurrentPageDisplayFormat {
            get {
                return ResourceManager.GetString("PrintingStringId.CurrentPageDisplayFormat", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_DecreaseZoom {
            get {
                return ResourceManager.GetString("PrintingStringId.DecreaseZoom", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_DefaultPrintJobDescription {
            get {
                return ResourceManager.GetString("PrintingStringId.DefaultPrintJobDescription", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_DocumentMap {
            get {
                return ResourceManager.GetString("PrintingStringId.DocumentMap", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_DocumentSourceNotSupported {
            get {
                return ResourceManager.GetString("PrintingStringId.DocumentSourceNotSupported", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_DuplexMode_Simplex {
            get {
                return ResourceManager.GetString("PrintingStringId.DuplexMode_Simplex", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_EditingFields {
            get {
                return ResourceManager.GetString("PrintingStringId.EditingFields", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Error {
            get {
                return ResourceManager.GetString("PrintingStringId.Error", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Exception_NoPrinterFound {
            get {
                return ResourceManager.GetString("PrintingStringId.Exception_NoPrinterFound", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportCsv {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportCsv", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportCsvToWindow {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportCsvToWindow", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportDocx {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportDocx", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportFile {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportFile", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportFile_Hint {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportFile_Hint", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportFileToWindow {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportFileToWindow", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportFormat {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportFormat", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportHtm {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportHtm", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportHtmToWindow {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportHtmToWindow", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportImage {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportImage", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportImageToWindow {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportImageToWindow", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportMht {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportMht", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportMhtToWindow {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportMhtToWindow", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportPdf {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportPdf", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportPdfToWindow {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportPdfToWindow", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportRtf {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportRtf", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportRtfToWindow {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportRtfToWindow", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportTxt {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportTxt", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportTxtToWindow {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportTxtToWindow", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportXls {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportXls", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportXlsToWindow {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportXlsToWindow", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportXlsx {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportXlsx", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportXlsxToWindow {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportXlsxToWindow", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportXps {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportXps", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ExportXpsToWindow {
            get {
                return ResourceManager.GetString("PrintingStringId.ExportXpsToWindow", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_False {
            get {
                return ResourceManager.GetString("PrintingStringId.False", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_FilePath {
            get {
                return ResourceManager.GetString("PrintingStringId.FilePath", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_FirstPage {
            get {
                return ResourceManager.GetString("PrintingStringId.FirstPage", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_FirstPage_Hint {
            get {
                return ResourceManager.GetString("PrintingStringId.FirstPage_Hint", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_GoToPage {
            get {
                return ResourceManager.GetString("PrintingStringId.GoToPage", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_HandTool {
            get {
                return ResourceManager.GetString("PrintingStringId.HandTool", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_IncreaseZoom {
            get {
                return ResourceManager.GetString("PrintingStringId.IncreaseZoom", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_IncreaseZoom_Hint {
            get {
                return ResourceManager.GetString("PrintingStringId.IncreaseZoom_Hint", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Information {
            get {
                return ResourceManager.GetString("PrintingStringId.Information", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_LastPage {
            get {
                return ResourceManager.GetString("PrintingStringId.LastPage", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_LastPage_Hint {
            get {
                return ResourceManager.GetString("PrintingStringId.LastPage_Hint", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_MoreOptions {
            get {
                return ResourceManager.GetString("PrintingStringId.MoreOptions", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Msg_EmptyDocument {
            get {
                return ResourceManager.GetString("PrintingStringId.Msg_EmptyDocument", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_MsgCaption {
            get {
                return ResourceManager.GetString("PrintingStringId.MsgCaption", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_NavigationPane_DocumentMapTabCaption {
            get {
                return ResourceManager.GetString("PrintingStringId.NavigationPane_DocumentMapTabCaption", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_NavigationPane_PagesTabCaption {
            get {
                return ResourceManager.GetString("PrintingStringId.NavigationPane_PagesTabCaption", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_NavigationPane_SearchBoxPlaceholder {
            get {
                return ResourceManager.GetString("PrintingStringId.NavigationPane_SearchBoxPlaceholder", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_NavigationPane_Title {
            get {
                return ResourceManager.GetString("PrintingStringId.NavigationPane_Title", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_NextPage {
            get {
                return ResourceManager.GetString("PrintingStringId.NextPage", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_NextPage_Hint {
            get {
                return ResourceManager.GetString("PrintingStringId.NextPage_Hint", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_OK {
            get {
                return ResourceManager.GetString("PrintingStringId.OK", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Open {
            get {
                return ResourceManager.GetString("PrintingStringId.Open", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Open_Hint {
            get {
                return ResourceManager.GetString("PrintingStringId.Open_Hint", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_OpenFileAfterExport {
            get {
                return ResourceManager.GetString("PrintingStringId.OpenFileAfterExport", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageLayout {
            get {
                return ResourceManager.GetString("PrintingStringId.PageLayout", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageRange {
            get {
                return ResourceManager.GetString("PrintingStringId.PageRange", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageRangeHint {
            get {
                return ResourceManager.GetString("PrintingStringId.PageRangeHint", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PagesArePrepared {
            get {
                return ResourceManager.GetString("PrintingStringId.PagesArePrepared", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageSetup {
            get {
                return ResourceManager.GetString("PrintingStringId.PageSetup", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageSetup_Hint {
            get {
                return ResourceManager.GetString("PrintingStringId.PageSetup_Hint", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageSetupHeight {
            get {
                return ResourceManager.GetString("PrintingStringId.PageSetupHeight", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageSetupInches {
            get {
                return ResourceManager.GetString("PrintingStringId.PageSetupInches", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageSetupMarginsBottom {
            get {
                return ResourceManager.GetString("PrintingStringId.PageSetupMarginsBottom", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageSetupMarginsCaptionFormat {
            get {
                return ResourceManager.GetString("PrintingStringId.PageSetupMarginsCaptionFormat", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageSetupMarginsLeft {
            get {
                return ResourceManager.GetString("PrintingStringId.PageSetupMarginsLeft", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageSetupMarginsRight {
            get {
                return ResourceManager.GetString("PrintingStringId.PageSetupMarginsRight", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageSetupMarginsTop {
            get {
                return ResourceManager.GetString("PrintingStringId.PageSetupMarginsTop", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageSetupMillimeters {
            get {
                return ResourceManager.GetString("PrintingStringId.PageSetupMillimeters", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageSetupOrientationCaption {
            get {
                return ResourceManager.GetString("PrintingStringId.PageSetupOrientationCaption", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageSetupOrientationLandscape {
            get {
                return ResourceManager.GetString("PrintingStringId.PageSetupOrientationLandscape", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageSetupOrientationPortrait {
            get {
                return ResourceManager.GetString("PrintingStringId.PageSetupOrientationPortrait", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageSetupPaperCaption {
            get {
                return ResourceManager.GetString("PrintingStringId.PageSetupPaperCaption", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageSetupPaperSize {
            get {
                return ResourceManager.GetString("PrintingStringId.PageSetupPaperSize", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageSetupPrinter {
            get {
                return ResourceManager.GetString("PrintingStringId.PageSetupPrinter", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageSetupPrinterCaption {
            get {
                return ResourceManager.GetString("PrintingStringId.PageSetupPrinterCaption", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageSetupPrinterComment {
            get {
                return ResourceManager.GetString("PrintingStringId.PageSetupPrinterComment", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageSetupPrinterPort {
            get {
                return ResourceManager.GetString("PrintingStringId.PageSetupPrinterPort", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageSetupPrinterType {
            get {
                return ResourceManager.GetString("PrintingStringId.PageSetupPrinterType", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageSetupSize {
            get {
                return ResourceManager.GetString("PrintingStringId.PageSetupSize", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageSetupWidth {
            get {
                return ResourceManager.GetString("PrintingStringId.PageSetupWidth", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PageSetupWindowTitle {
            get {
                return ResourceManager.GetString("PrintingStringId.PageSetupWindowTitle", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PaperKind_A2 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_A2", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PaperKind_A3 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_A3", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PaperKind_A3Extra {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_A3Extra", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PaperKind_A3ExtraTransverse {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_A3ExtraTransverse", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PaperKind_A3Rotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_A3Rotated", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PaperKind_A3Transverse {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_A3Transverse", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PaperKind_A4 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_A4", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PaperKind_A4Extra {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_A4Extra", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PaperKind_A4Plus {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_A4Plus", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PaperKind_A4Rotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_A4Rotated", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PaperKind_A4Small {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_A4Small", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PaperKind_A4Transverse {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_A4Transverse", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PaperKind_A5 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_A5", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PaperKind_A5Extra {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_A5Extra", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PaperKind_A5Rotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_A5Rotated", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PaperKind_A5Transverse {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_A5Transverse", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_PaperKind_A6 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_A6", resourceCulture);
            }
        }
    }
}
