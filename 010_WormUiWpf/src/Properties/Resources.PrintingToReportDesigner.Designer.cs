namespace Worm.Ui.Wpf.Properties {
    internal partial class Resources {
        
        internal static string PrintingStringId_ReportManagerServiceWizard_PageOrientation {
            get {
                return ResourceManager.GetString("PrintingStringId.ReportManagerServiceWizard_PageOrientation", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ReportManagerServiceWizard_PageSetup {
            get {
                return ResourceManager.GetString("PrintingStringId.ReportManagerServiceWizard_PageSetup", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ReportManagerServiceWizard_Paper {
            get {
                return ResourceManager.GetString("PrintingStringId.ReportManagerServiceWizard_Paper", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ReportManagerServiceWizard_PaperSize {
            get {
                return ResourceManager.GetString("PrintingStringId.ReportManagerServiceWizard_PaperSize", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ReportManagerServiceWizard_ReportUnits {
            get {
                return ResourceManager.GetString("PrintingStringId.ReportManagerServiceWizard_ReportUnits", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ReportManagerServiceWizard_WindowTitle {
            get {
                return ResourceManager.GetString("PrintingStringId.ReportManagerServiceWizard_WindowTitle", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_RibbonPageCaption {
            get {
                return ResourceManager.GetString("PrintingStringId.RibbonPageCaption", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_RibbonPageGroup_Document {
            get {
                return ResourceManager.GetString("PrintingStringId.RibbonPageGroup_Document", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_RibbonPageGroup_Export {
            get {
                return ResourceManager.GetString("PrintingStringId.RibbonPageGroup_Export", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_RibbonPageGroup_File {
            get {
                return ResourceManager.GetString("PrintingStringId.RibbonPageGroup_File", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_RibbonPageGroup_Navigation {
            get {
                return ResourceManager.GetString("PrintingStringId.RibbonPageGroup_Navigation", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_RibbonPageGroup_Print {
            get {
                return ResourceManager.GetString("PrintingStringId.RibbonPageGroup_Print", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_RibbonPageGroup_Tools {
            get {
                return ResourceManager.GetString("PrintingStringId.RibbonPageGroup_Tools", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_RibbonPageGroup_View {
            get {
                return ResourceManager.GetString("PrintingStringId.RibbonPageGroup_View", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_RibbonPageGroup_Watermark {
            get {
                return ResourceManager.GetString("PrintingStringId.RibbonPageGroup_Watermark", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_RibbonPageGroup_Zoom {
            get {
                return ResourceManager.GetString("PrintingStringId.RibbonPageGroup_Zoom", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Save {
            get {
                return ResourceManager.GetString("PrintingStringId.Save", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Save_Hint {
            get {
                return ResourceManager.GetString("PrintingStringId.Save_Hint", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Scaling {
            get {
                return ResourceManager.GetString("PrintingStringId.Scaling", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Scaling_Adjust_End_Label {
            get {
                return ResourceManager.GetString("PrintingStringId.Scaling_Adjust_End_Label", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Scaling_Adjust_Start_Label {
            get {
                return ResourceManager.GetString("PrintingStringId.Scaling_Adjust_Start_Label", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Scaling_ComboBoxEdit_Validation_Error {
            get {
                return ResourceManager.GetString("PrintingStringId.Scaling_ComboBoxEdit_Validation_Error", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Scaling_ComboBoxEdit_Validation_OutOfRange_Error {
            get {
                return ResourceManager.GetString("PrintingStringId.Scaling_ComboBoxEdit_Validation_OutOfRange_Error", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Scaling_Fit_End_Label {
            get {
                return ResourceManager.GetString("PrintingStringId.Scaling_Fit_End_Label", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Scaling_Fit_Start_Label {
            get {
                return ResourceManager.GetString("PrintingStringId.Scaling_Fit_Start_Label", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Search {
            get {
                return ResourceManager.GetString("PrintingStringId.Search", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Search_EmptyResult {
            get {
                return ResourceManager.GetString("PrintingStringId.Search_EmptyResult", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_SelectTool {
            get {
                return ResourceManager.GetString("PrintingStringId.SelectTool", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_SendCsv {
            get {
                return ResourceManager.GetString("PrintingStringId.SendCsv", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_SendFile {
            get {
                return ResourceManager.GetString("PrintingStringId.SendFile", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_SendImage {
            get {
                return ResourceManager.GetString("PrintingStringId.SendImage", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_SendMht {
            get {
                return ResourceManager.GetString("PrintingStringId.SendMht", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_SendPdf {
            get {
                return ResourceManager.GetString("PrintingStringId.SendPdf", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_SendRtf {
            get {
                return ResourceManager.GetString("PrintingStringId.SendRtf", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_SendTxt {
            get {
                return ResourceManager.GetString("PrintingStringId.SendTxt", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_SendXls {
            get {
                return ResourceManager.GetString("PrintingStringId.SendXls", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_SendXlsx {
            get {
                return ResourceManager.GetString("PrintingStringId.SendXlsx", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_SendXps {
            get {
                return ResourceManager.GetString("PrintingStringId.SendXps", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_SomePages {
            get {
                return ResourceManager.GetString("PrintingStringId.SomePages", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_StatusBarCaption {
            get {
                return ResourceManager.GetString("PrintingStringId.StatusBarCaption", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_TextWatermarkTitle {
            get {
                return ResourceManager.GetString("PrintingStringId.TextWatermarkTitle", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Thumbnails {
            get {
                return ResourceManager.GetString("PrintingStringId.Thumbnails", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ToolBarCaption {
            get {
                return ResourceManager.GetString("PrintingStringId.ToolBarCaption", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_True {
            get {
                return ResourceManager.GetString("PrintingStringId.True", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Watermark {
            get {
                return ResourceManager.GetString("PrintingStringId.Watermark", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_WatermarkClearAll {
            get {
                return ResourceManager.GetString("PrintingStringId.WatermarkClearAll", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_WatermarkFontBold {
            get {
                return ResourceManager.GetString("PrintingStringId.WatermarkFontBold", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_WatermarkFontItalic {
            get {
                return ResourceManager.GetString("PrintingStringId.WatermarkFontItalic", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_WatermarkFontName {
            get {
                return ResourceManager.GetString("PrintingStringId.WatermarkFontName", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_WatermarkFontSize {
            get {
                return ResourceManager.GetString("PrintingStringId.WatermarkFontSize", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_WatermarkImageHorizontalAlignment {
            get {
                return ResourceManager.GetString("PrintingStringId.WatermarkImageHorizontalAlignment", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_WatermarkImageLoadError {
            get {
                return ResourceManager.GetString("PrintingStringId.WatermarkImageLoadError", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_WatermarkImageSizeMode {
            get {
                return ResourceManager.GetString("PrintingStringId.WatermarkImageSizeMode", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_WatermarkImageTiling {
            get {
                return ResourceManager.GetString("PrintingStringId.WatermarkImageTiling", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_WatermarkImageVerticalAlignment {
            get {
                return ResourceManager.GetString("PrintingStringId.WatermarkImageVerticalAlignment", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_WatermarkLoadImage {
            get {
                return ResourceManager.GetString("PrintingStringId.WatermarkLoadImage", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_WatermarkPageRange {
            get {
                return ResourceManager.GetString("PrintingStringId.WatermarkPageRange", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_WatermarkPageRangeAllPages {
            get {
                return ResourceManager.GetString("PrintingStringId.WatermarkPageRangeAllPages", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_WatermarkPageRangeHint {
            get {
                return ResourceManager.GetString("PrintingStringId.WatermarkPageRangeHint", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_WatermarkPageRangePages {
            get {
                return ResourceManager.GetString("PrintingStringId.WatermarkPageRangePages", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_WatermarkPosition {
            get {
                return ResourceManager.GetString("PrintingStringId.WatermarkPosition", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_WatermarkPositionBehind {
            get {
                return ResourceManager.GetString("PrintingStringId.WatermarkPositionBehind", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_WatermarkPositionInFront {
            get {
                return ResourceManager.GetString("PrintingStringId.WatermarkPositionInFront", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_WatermarkText {
            get {
                return ResourceManager.GetString("PrintingStringId.WatermarkText", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_WatermarkTextColor {
            get {
                return ResourceManager.GetString("PrintingStringId.WatermarkTextColor", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_WatermarkTextDirection {
            get {
                return ResourceManager.GetString("PrintingStringId.WatermarkTextDirection", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_WatermarkTitle {
            get {
                return ResourceManager.GetString("PrintingStringId.WatermarkTitle", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_WatermarkTransparency {
            get {
                return ResourceManager.GetString("PrintingStringId.WatermarkTransparency", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_Zoom {
            get {
                return ResourceManager.GetString("PrintingStringId.Zoom", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ZoomDisplayFormat {
            get {
                return ResourceManager.GetString("PrintingStringId.ZoomDisplayFormat", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ZoomToPageHeight {
            get {
                return ResourceManager.GetString("PrintingStringId.ZoomToPageHeight", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ZoomToPageWidth {
            get {
                return ResourceManager.GetString("PrintingStringId.ZoomToPageWidth", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ZoomToTwoPages {
            get {
                return ResourceManager.GetString("PrintingStringId.ZoomToTwoPages", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ZoomToWholePage {
            get {
                return ResourceManager.GetString("PrintingStringId.ZoomToWholePage", resourceCulture);
            }
        }
        
        internal static string PrintingStringId_ZoomValueItemFormat {
            get {
                return ResourceManager.GetString("PrintingStringId.ZoomValueItemFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap printPreview {
            get {
                object obj = ResourceManager.GetObject("printPreview", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap printReport {
            get {
                object obj = ResourceManager.GetObject("printReport", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap printView {
            get {
                object obj = ResourceManager.GetObject("printView", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap properties {
            get {
                object obj = ResourceManager.GetObject("properties", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RaportyAnalityczne {
            get {
                object obj = ResourceManager.GetObject("RaportyAnalityczne", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap refresh {
            get {
                object obj = ResourceManager.GetObject("refresh", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap refreshNeeded {
            get {
                object obj = ResourceManager.GetObject("refreshNeeded", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap reportDelete {
            get {
                object obj = ResourceManager.GetObject("reportDelete", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap reportDesign32 {
            get {
                object obj = ResourceManager.GetObject("reportDesign32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap reportDesigner {
            get {
                object obj = ResourceManager.GetObject("reportDesigner", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string ReportDesignerStringId_Add {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Add", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_All {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.All", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_BringToFront_Caption {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.BringToFront_Caption", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Cell {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Cell", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_CenterHorizontally_Caption {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.CenterHorizontally_Caption", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Chart_DataFiltersEditor_And {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Chart_DataFiltersEditor_And", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Chart_DataFiltersEditor_Or {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Chart_DataFiltersEditor_Or", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Chart_PalettesEditor_Add {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Chart_PalettesEditor_Add", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Chart_PalettesEditor_Load {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Chart_PalettesEditor_Load", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Chart_PalettesEditor_Save {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Chart_PalettesEditor_Save", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Chart_PatternEditor_Format {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Chart_PatternEditor_Format", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Chart_PatternEditor_Format_Currency {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Chart_PatternEditor_Format_Currency", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Chart_PatternEditor_Format_DateTime {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Chart_PatternEditor_Format_DateTime", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Chart_PatternEditor_Format_Number {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Chart_PatternEditor_Format_Number", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Chart_PatternEditor_Format_Percent {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Chart_PatternEditor_Format_Percent", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Chart_PatternEditor_Format_Special {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Chart_PatternEditor_Format_Special", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Chart_PatternEditor_Pattern {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Chart_PatternEditor_Pattern", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Chart_SeriesEditor_ArgumentColumn {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Chart_SeriesEditor_ArgumentColumn", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Chart_SeriesEditor_ColorColumn {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Chart_SeriesEditor_ColorColumn", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Chart_SeriesEditor_PointsTab {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Chart_SeriesEditor_PointsTab", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Chart_SeriesEditor_PropertiesTab {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Chart_SeriesEditor_PropertiesTab", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Chart_SeriesEditor_ValueColumn {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Chart_SeriesEditor_ValueColumn", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Chart_SummaryFunctionEditor_Argument_Caption {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Chart_SummaryFunctionEditor_Argument_Caption", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Chart_SummaryFunctionEditor_NoFunctionIsSelected_Text {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Chart_SummaryFunctionEditor_NoFunctionIsSelected_Text", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_AxisElements_AddConstantLine_Caption {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_AxisElements_AddConstantLine_Caption", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_ChangeChartType_Hint {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_ChangeChartType_Hint", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_ChartElements_AddChartTitle_Caption {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_ChartElements_AddChartTitle_Caption", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_ChartElements_AddLegend_Caption {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_ChartElements_AddLegend_Caption", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_ChartElements_AddPane_Caption {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_ChartElements_AddPane_Caption", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_DataTab_ArgumentDropTargetControlText {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_DataTab_ArgumentDropTargetControlText", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_DataTab_ColorDropTargetControlText {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_DataTab_ColorDropTargetControlText", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_DataTab_Header {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_DataTab_Header", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_DataTab_NoDataTargetControlText {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_DataTab_NoDataTargetControlText", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_DataTab_NoDataToDisplay_Caption {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_DataTab_NoDataToDisplay_Caption", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_DataTab_SeriesDropTargetControlText {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_DataTab_SeriesDropTargetControlText", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_DataTab_ValueDropTargetControlText {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_DataTab_ValueDropTargetControlText", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_Msg3DRotationActionName {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_Msg3DRotationActionName", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_Msg3DZoomInActionName {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_Msg3DZoomInActionName", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_Msg3DZoomOutActionName {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_Msg3DZoomOutActionName", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_OptionsTab_Header {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_OptionsTab_Header", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_PropertiesTab_Header {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_PropertiesTab_Header", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_Redo_Hint {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_Redo_Hint", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_SeriesElements_AddSeriesTitle_Caption {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_SeriesElements_AddSeriesTitle_Caption", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_Tree_AnnotationCollection {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_Tree_AnnotationCollection", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_Tree_Chart {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_Tree_Chart", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_Tree_ChartTitle {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_Tree_ChartTitle", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_Tree_ChartTitleCollection {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_Tree_ChartTitleCollection", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_Tree_ConstantLineCollection {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_Tree_ConstantLineCollection", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_Tree_IndicatorCollection {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_Tree_IndicatorCollection", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_Tree_Legend {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_Tree_Legend", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_Tree_RadarDiagram {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_Tree_RadarDiagram", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_Tree_SeriesCollection {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_Tree_SeriesCollection", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_Tree_SeriesLabel {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_Tree_SeriesLabel", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_Tree_SeriesPointCollection {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_Tree_SeriesPointCollection", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_Tree_SeriesTitle {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_Tree_SeriesTitle", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_Tree_SeriesTitleCollection {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_Tree_SeriesTitleCollection", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_Tree_StripCollection {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_Tree_StripCollection", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ChartDesigner_Undo_Hint {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ChartDesigner_Undo_Hint", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Clear {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Clear", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ColorEditor_Custom {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ColorEditor_Custom", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ColorEditor_None {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ColorEditor_None", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Column {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Column", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ContextMenu_Edit {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ContextMenu_Edit", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Copy {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Copy", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Copy_Caption {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Copy_Caption", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Cut {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Cut", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Cut_Caption {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Cut_Caption", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Delete {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Delete", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Delete_Caption {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Delete_Caption", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Detail {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Detail", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Editors_NullValue_Text {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Editors_NullValue_Text", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_Error {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.Error", resourceCulture);
            }
        }
        
        internal static string ReportDesignerStringId_ExpressionEditor_Fields_Caption {
            get {
                return ResourceManager.GetString("ReportDesignerStringId.ExpressionEditor_Fields_Caption", resourceCulture);
            }
        }
    }
}
