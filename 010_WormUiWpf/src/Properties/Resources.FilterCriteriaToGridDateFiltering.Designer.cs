namespace Worm.Ui.Wpf.Properties {
    internal partial class Resources {

        internal static string EditorStringId_FilterCriteriaToStringBinaryOperatorLessOrEqual {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringBinaryOperatorLessOrEqual", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringBinaryOperatorLike {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringBinaryOperatorLike", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringBinaryOperatorMinus {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringBinaryOperatorMinus", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringBinaryOperatorModulo {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringBinaryOperatorModulo", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringBinaryOperatorMultiply {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringBinaryOperatorMultiply", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringBinaryOperatorNotEqual {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringBinaryOperatorNotEqual", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringBinaryOperatorPlus {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringBinaryOperatorPlus", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringFunctionContains {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringFunctionContains", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringFunctionEndsWith {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringFunctionEndsWith", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringFunctionIsNullOrEmpty {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringFunctionIsNullOrEmpty", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringFunctionStartsWith {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringFunctionStartsWith", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringGroupOperatorAnd {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringGroupOperatorAnd", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringGroupOperatorOr {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringGroupOperatorOr", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringIn {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringIn", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringIsNotNull {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringIsNotNull", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringNotLike {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringNotLike", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringUnaryOperatorBitwiseNot {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringUnaryOperatorBitwiseNot", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringUnaryOperatorIsNull {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringUnaryOperatorIsNull", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringUnaryOperatorMinus {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringUnaryOperatorMinus", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringUnaryOperatorNot {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringUnaryOperatorNot", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringUnaryOperatorPlus {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringUnaryOperatorPlus", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterDateTimeOperatorMenuCaption {
            get {
                return ResourceManager.GetString("EditorStringId.FilterDateTimeOperatorMenuCaption", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterEditorChecked {
            get {
                return ResourceManager.GetString("EditorStringId.FilterEditorChecked", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterEditorUnchecked {
            get {
                return ResourceManager.GetString("EditorStringId.FilterEditorUnchecked", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterElementAllItem {
            get {
                return ResourceManager.GetString("EditorStringId.FilterElementAllItem", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterElementBlanksItem {
            get {
                return ResourceManager.GetString("EditorStringId.FilterElementBlanksItem", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterElementClauseFrom {
            get {
                return ResourceManager.GetString("EditorStringId.FilterElementClauseFrom", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterElementDateRangeFrom {
            get {
                return ResourceManager.GetString("EditorStringId.FilterElementDateRangeFrom", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterElementRadioAllItem {
            get {
                return ResourceManager.GetString("EditorStringId.FilterElementRadioAllItem", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterEmptyValueText {
            get {
                return ResourceManager.GetString("EditorStringId.FilterEmptyValueText", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterGroupAddCondition {
            get {
                return ResourceManager.GetString("EditorStringId.FilterGroupAddCondition", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterGroupAddCustomExpression {
            get {
                return ResourceManager.GetString("EditorStringId.FilterGroupAddCustomExpression", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterGroupAddGroup {
            get {
                return ResourceManager.GetString("EditorStringId.FilterGroupAddGroup", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterGroupAnd {
            get {
                return ResourceManager.GetString("EditorStringId.FilterGroupAnd", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterGroupClearAll {
            get {
                return ResourceManager.GetString("EditorStringId.FilterGroupClearAll", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterGroupNotAnd {
            get {
                return ResourceManager.GetString("EditorStringId.FilterGroupNotAnd", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterGroupNotAndMenuCaption {
            get {
                return ResourceManager.GetString("EditorStringId.FilterGroupNotAndMenuCaption", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterGroupNotOr {
            get {
                return ResourceManager.GetString("EditorStringId.FilterGroupNotOr", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterGroupNotOrMenuCaption {
            get {
                return ResourceManager.GetString("EditorStringId.FilterGroupNotOrMenuCaption", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterGroupOr {
            get {
                return ResourceManager.GetString("EditorStringId.FilterGroupOr", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterGroupRemoveGroup {
            get {
                return ResourceManager.GetString("EditorStringId.FilterGroupRemoveGroup", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterPanelClearFilter {
            get {
                return ResourceManager.GetString("EditorStringId.FilterPanelClearFilter", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterPanelDisableFilter {
            get {
                return ResourceManager.GetString("EditorStringId.FilterPanelDisableFilter", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterPanelEditFilter {
            get {
                return ResourceManager.GetString("EditorStringId.FilterPanelEditFilter", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterPanelEnableFilter {
            get {
                return ResourceManager.GetString("EditorStringId.FilterPanelEnableFilter", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterToolTipElementAdd {
            get {
                return ResourceManager.GetString("EditorStringId.FilterToolTipElementAdd", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterToolTipKeysAdd {
            get {
                return ResourceManager.GetString("EditorStringId.FilterToolTipKeysAdd", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterToolTipKeysRemove {
            get {
                return ResourceManager.GetString("EditorStringId.FilterToolTipKeysRemove", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterToolTipNodeAction {
            get {
                return ResourceManager.GetString("EditorStringId.FilterToolTipNodeAction", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterToolTipNodeAdd {
            get {
                return ResourceManager.GetString("EditorStringId.FilterToolTipNodeAdd", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterToolTipNodeRemove {
            get {
                return ResourceManager.GetString("EditorStringId.FilterToolTipNodeRemove", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterToolTipValueType {
            get {
                return ResourceManager.GetString("EditorStringId.FilterToolTipValueType", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FirstPage {
            get {
                return ResourceManager.GetString("EditorStringId.FirstPage", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ImageEdit_InvalidFormatMessage {
            get {
                return ResourceManager.GetString("EditorStringId.ImageEdit_InvalidFormatMessage", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ImageEdit_OpenFileFilter_SL {
            get {
                return ResourceManager.GetString("EditorStringId.ImageEdit_OpenFileFilter_SL", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ImageEdit_SaveFileFilter {
            get {
                return ResourceManager.GetString("EditorStringId.ImageEdit_SaveFileFilter", resourceCulture);
            }
        }
        
        internal static string EditorStringId_InvalidValueConversion {
            get {
                return ResourceManager.GetString("EditorStringId.InvalidValueConversion", resourceCulture);
            }
        }
        
        internal static string EditorStringId_LastPage {
            get {
                return ResourceManager.GetString("EditorStringId.LastPage", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ListBoxSelectAllSelectionMode {
            get {
                return ResourceManager.GetString("EditorStringId.ListBoxSelectAllSelectionMode", resourceCulture);
            }
        }
        
        internal static string EditorStringId_LookUpAddNew {
            get {
                return ResourceManager.GetString("EditorStringId.LookUpAddNew", resourceCulture);
            }
        }
        
        internal static string EditorStringId_LookUpClose {
            get {
                return ResourceManager.GetString("EditorStringId.LookUpClose", resourceCulture);
            }
        }
        
        internal static string EditorStringId_LookUpFind {
            get {
                return ResourceManager.GetString("EditorStringId.LookUpFind", resourceCulture);
            }
        }
        
        internal static string EditorStringId_LookUpNext {
            get {
                return ResourceManager.GetString("EditorStringId.LookUpNext", resourceCulture);
            }
        }
        
        internal static string EditorStringId_LookUpPrevious {
            get {
                return ResourceManager.GetString("EditorStringId.LookUpPrevious", resourceCulture);
            }
        }
        
        internal static string EditorStringId_LookUpSearch {
            get {
                return ResourceManager.GetString("EditorStringId.LookUpSearch", resourceCulture);
            }
        }
        
        internal static string EditorStringId_MaskIncomplete {
            get {
                return ResourceManager.GetString("EditorStringId.MaskIncomplete", resourceCulture);
            }
        }
        
        internal static string EditorStringId_NextPage {
            get {
                return ResourceManager.GetString("EditorStringId.NextPage", resourceCulture);
            }
        }
        
        internal static string EditorStringId_No {
            get {
                return ResourceManager.GetString("EditorStringId.No", resourceCulture);
            }
        }
        
        internal static string EditorStringId_Of {
            get {
                return ResourceManager.GetString("EditorStringId.Of", resourceCulture);
            }
        }
        
        internal static string EditorStringId_OK {
            get {
                return ResourceManager.GetString("EditorStringId.OK", resourceCulture);
            }
        }
        
        internal static string EditorStringId_Open {
            get {
                return ResourceManager.GetString("EditorStringId.Open", resourceCulture);
            }
        }
        
        internal static string EditorStringId_OutOfRange {
            get {
                return ResourceManager.GetString("EditorStringId.OutOfRange", resourceCulture);
            }
        }
        
        internal static string EditorStringId_Page {
            get {
                return ResourceManager.GetString("EditorStringId.Page", resourceCulture);
            }
        }
        
        internal static string EditorStringId_PasswordBoxEditToolTipContent {
            get {
                return ResourceManager.GetString("EditorStringId.PasswordBoxEditToolTipContent", resourceCulture);
            }
        }
        
        internal static string EditorStringId_PasswordBoxEditToolTipHeader {
            get {
                return ResourceManager.GetString("EditorStringId.PasswordBoxEditToolTipHeader", resourceCulture);
            }
        }
        
        internal static string EditorStringId_Paste {
            get {
                return ResourceManager.GetString("EditorStringId.Paste", resourceCulture);
            }
        }
        
        internal static string EditorStringId_PrevPage {
            get {
                return ResourceManager.GetString("EditorStringId.PrevPage", resourceCulture);
            }
        }
        
        internal static string EditorStringId_RefreshPage {
            get {
                return ResourceManager.GetString("EditorStringId.RefreshPage", resourceCulture);
            }
        }
        
        internal static string EditorStringId_RGB {
            get {
                return ResourceManager.GetString("EditorStringId.RGB", resourceCulture);
            }
        }
        
        internal static string EditorStringId_Save {
            get {
                return ResourceManager.GetString("EditorStringId.Save", resourceCulture);
            }
        }
        
        internal static string EditorStringId_SelectAll {
            get {
                return ResourceManager.GetString("EditorStringId.SelectAll", resourceCulture);
            }
        }
        
        internal static string EditorStringId_SetNullValue {
            get {
                return ResourceManager.GetString("EditorStringId.SetNullValue", resourceCulture);
            }
        }
        
        internal static string EditorStringId_SparklineViewArea {
            get {
                return ResourceManager.GetString("EditorStringId.SparklineViewArea", resourceCulture);
            }
        }
        
        internal static string EditorStringId_SparklineViewBar {
            get {
                return ResourceManager.GetString("EditorStringId.SparklineViewBar", resourceCulture);
            }
        }
        
        internal static string EditorStringId_SparklineViewLine {
            get {
                return ResourceManager.GetString("EditorStringId.SparklineViewLine", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ThemedWindow_Close {
            get {
                return ResourceManager.GetString("EditorStringId.ThemedWindow_Close", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ThemedWindow_Maximize {
            get {
                return ResourceManager.GetString("EditorStringId.ThemedWindow_Maximize", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ThemedWindow_Restore {
            get {
                return ResourceManager.GetString("EditorStringId.ThemedWindow_Restore", resourceCulture);
            }
        }
        
        internal static string EditorStringId_TimeSpanDaysPlural {
            get {
                return ResourceManager.GetString("EditorStringId.TimeSpanDaysPlural", resourceCulture);
            }
        }
        
        internal static string EditorStringId_TimeSpanHoursPlural {
            get {
                return ResourceManager.GetString("EditorStringId.TimeSpanHoursPlural", resourceCulture);
            }
        }
        
        internal static string EditorStringId_Today {
            get {
                return ResourceManager.GetString("EditorStringId.Today", resourceCulture);
            }
        }
        
        internal static string EditorStringId_TokenEditorNewTokenText {
            get {
                return ResourceManager.GetString("EditorStringId.TokenEditorNewTokenText", resourceCulture);
            }
        }
        
        internal static string EditorStringId_WaitIndicatorText {
            get {
                return ResourceManager.GetString("EditorStringId.WaitIndicatorText", resourceCulture);
            }
        }
        
        internal static string EditorStringId_Yes {
            get {
                return ResourceManager.GetString("EditorStringId.Yes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap editPosition {
            get {
                object obj = ResourceManager.GetObject("editPosition", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap editPositionBlock {
            get {
                object obj = ResourceManager.GetObject("editPositionBlock", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap empty {
            get {
                object obj = ResourceManager.GetObject("empty", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap error {
            get {
                object obj = ResourceManager.GetObject("error", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap eventLog {
            get {
                object obj = ResourceManager.GetObject("eventLog", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap excelExport {
            get {
                object obj = ResourceManager.GetObject("excelExport", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap exe {
            get {
                object obj = ResourceManager.GetObject("exe", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Export_16x16 {
            get {
                object obj = ResourceManager.GetObject("Export_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap exportFile {
            get {
                object obj = ResourceManager.GetObject("exportFile", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ExportToCSV_16x16 {
            get {
                object obj = ResourceManager.GetObject("ExportToCSV_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap exportToDB {
            get {
                object obj = ResourceManager.GetObject("exportToDB", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap exportToFile {
            get {
                object obj = ResourceManager.GetObject("exportToFile", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap exportToHDD {
            get {
                object obj = ResourceManager.GetObject("exportToHDD", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ExportToHTML_16x16 {
            get {
                object obj = ResourceManager.GetObject("ExportToHTML_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ExportToImage_16x16 {
            get {
                object obj = ResourceManager.GetObject("ExportToImage_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ExportToMHT_16x16 {
            get {
                object obj = ResourceManager.GetObject("ExportToMHT_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ExportToPDF_16x16 {
            get {
                object obj = ResourceManager.GetObject("ExportToPDF_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ExportToRTF_16x16 {
            get {
                object obj = ResourceManager.GetObject("ExportToRTF_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ExportToText_16x16 {
            get {
                object obj = ResourceManager.GetObject("ExportToText_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ExportToXLS_16x16 {
            get {
                object obj = ResourceManager.GetObject("ExportToXLS_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ExportToXLSX_16x16 {
            get {
                object obj = ResourceManager.GetObject("ExportToXLSX_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ExportToXPS_16x16 {
            get {
                object obj = ResourceManager.GetObject("ExportToXPS_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap feature {
            get {
                object obj = ResourceManager.GetObject("feature", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap featureAdd {
            get {
                object obj = ResourceManager.GetObject("featureAdd", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap featureAdd1 {
            get {
                object obj = ResourceManager.GetObject("featureAdd1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap featureDef {
            get {
                object obj = ResourceManager.GetObject("featureDef", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap featureDefOpened {
            get {
                object obj = ResourceManager.GetObject("featureDefOpened", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap featureDefs {
            get {
                object obj = ResourceManager.GetObject("featureDefs", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap featureDelete {
            get {
                object obj = ResourceManager.GetObject("featureDelete", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap featureDelete1 {
            get {
                object obj = ResourceManager.GetObject("featureDelete1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap featureEdit {
            get {
                object obj = ResourceManager.GetObject("featureEdit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap featureEdit1 {
            get {
                object obj = ResourceManager.GetObject("featureEdit1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap featureOpened {
            get {
                object obj = ResourceManager.GetObject("featureOpened", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap filterChecked {
            get {
                object obj = ResourceManager.GetObject("filterChecked", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap filterCreator {
            get {
                object obj = ResourceManager.GetObject("filterCreator", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap filterDelete {
            get {
                object obj = ResourceManager.GetObject("filterDelete", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap filterSave {
            get {
                object obj = ResourceManager.GetObject("filterSave", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap filterSave1 {
            get {
                object obj = ResourceManager.GetObject("filterSave1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap filterShow {
            get {
                object obj = ResourceManager.GetObject("filterShow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap First_16x16 {
            get {
                object obj = ResourceManager.GetObject("First_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap fixTemplates {
            get {
                object obj = ResourceManager.GetObject("fixTemplates", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap folder {
            get {
                object obj = ResourceManager.GetObject("folder", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Form {
            get {
                object obj = ResourceManager.GetObject("Form", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap frenchKeyMenu {
            get {
                object obj = ResourceManager.GetObject("frenchKeyMenu", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap fxAdd {
            get {
                object obj = ResourceManager.GetObject("fxAdd", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap fxDel {
            get {
                object obj = ResourceManager.GetObject("fxDel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap fxDown {
            get {
                object obj = ResourceManager.GetObject("fxDown", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap fxUp {
            get {
                object obj = ResourceManager.GetObject("fxUp", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap gallery {
            get {
                object obj = ResourceManager.GetObject("gallery", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap gauge {
            get {
                object obj = ResourceManager.GetObject("gauge", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string GridControlStringId_AddCurrentSelectionToFilter {
            get {
                return ResourceManager.GetString("GridControlStringId.AddCurrentSelectionToFilter", resourceCulture);
            }
        }
        
        internal static string GridControlStringId_CellPeerName {
            get {
                return ResourceManager.GetString("GridControlStringId.CellPeerName", resourceCulture);
            }
        }
        
        internal static string GridControlStringId_ColumnBandChooserBandsTabCaption {
            get {
                return ResourceManager.GetString("GridControlStringId.ColumnBandChooserBandsTabCaption", resourceCulture);
            }
        }
        
        internal static string GridControlStringId_ColumnBandChooserCaption {
            get {
                return ResourceManager.GetString("GridControlStringId.ColumnBandChooserCaption", resourceCulture);
            }
        }
        
        internal static string GridControlStringId_ColumnBandChooserColumnsTabCaption {
            get {
                return ResourceManager.GetString("GridControlStringId.ColumnBandChooserColumnsTabCaption", resourceCulture);
            }
        }
        
        internal static string GridControlStringId_ColumnChooserCaption {
            get {
                return ResourceManager.GetString("GridControlStringId.ColumnChooserCaption", resourceCulture);
            }
        }
        
        internal static string GridControlStringId_ColumnChooserCaptionForMasterDetail {
            get {
                return ResourceManager.GetString("GridControlStringId.ColumnChooserCaptionForMasterDetail", resourceCulture);
            }
        }
        
        internal static string GridControlStringId_ColumnChooserDragText {
            get {
                return ResourceManager.GetString("GridControlStringId.ColumnChooserDragText", resourceCulture);
            }
        }
        
        internal static string GridControlStringId_CompactModeAscendingOrder {
            get {
                return ResourceManager.GetString("GridControlStringId.CompactModeAscendingOrder", resourceCulture);
            }
        }
        
        internal static string GridControlStringId_CompactModeDescendingOrder {
            get {
                return ResourceManager.GetString("GridControlStringId.CompactModeDescendingOrder", resourceCulture);
            }
        }
        
        internal static string GridControlStringId_CompactModeFilter {
            get {
                return ResourceManager.GetString("GridControlStringId.CompactModeFilter", resourceCulture);
            }
        }
        
        internal static string GridControlStringId_CompactModeNoneColumn {
            get {
                return ResourceManager.GetString("GridControlStringId.CompactModeNoneColumn", resourceCulture);
            }
        }
        
        internal static string GridControlStringId_ConditionalFormatting_CustomConditionDialog_Description {
            get {
                return ResourceManager.GetString("GridControlStringId.ConditionalFormatting_CustomConditionDialog_Description", resourceCulture);
            }
        }
        
        internal static string GridControlStringId_ConditionalFormatting_Manager_DataBarFill {
            get {
                return ResourceManager.GetString("GridControlStringId.ConditionalFormatting_Manager_DataBarFill", resourceCulture);
            }
        }
        
        internal static string GridControlStringId_ConditionalFormatting_Manager_DataBarNegative {
            get {
                return ResourceManager.GetString("GridControlStringId.ConditionalFormatting_Manager_DataBarNegative", resourceCulture);
            }
        }
        
        internal static string GridControlStringId_ConditionalFormatting_Manager_DataBarPositive {
            get {
                return ResourceManager.GetString("GridControlStringId.ConditionalFormatting_Manager_DataBarPositive", resourceCulture);
            }
        }
        
        internal static string GridControlStringId_ConditionalFormatting_Manager_EditFormattingRule {
            get {
                return ResourceManager.GetString("GridControlStringId.ConditionalFormatting_Manager_EditFormattingRule", resourceCulture);
            }
        }
        
        internal static string GridControlStringId_ConditionalFormatting_Manager_Fill {
            get {
                return ResourceManager.GetString("GridControlStringId.ConditionalFormatting_Manager_Fill", resourceCulture);
            }
        }
        
        internal static string GridControlStringId_ConditionalFormatting_Manager_LessOrEqual {
            get {
                return ResourceManager.GetString("GridControlStringId.ConditionalFormatting_Manager_LessOrEqual", resourceCulture);
            }
        }
        
        internal static string GridControlStringId_ConditionalFormatting_Manager_Title {
            get {
                return ResourceManager.GetString("GridControlStringId.ConditionalFormatting_Manager_Title", resourceCulture);
            }
        }
        
        internal static string GridControlStringId_ConditionalFormatting_Manager_ValueBasedStyle {
            get {
                return ResourceManager.GetString("GridControlStringId.ConditionalFormatting_Manager_ValueBasedStyle", resourceCulture);
            }
        }
        
        internal static string GridControlStringId_ConditionalFormatting_PredefinedIconSetFormat_Quarters5IconSet {
            get {
                return ResourceManager.GetString("GridControlStringId.ConditionalFormatting_PredefinedIconSetFormat_Quarters5IconSet", resourceCulture);
            }
        }
        
        internal static string GridControlStringId_DateFiltering_BeyondThisYearFilterName {
            get {
                return ResourceManager.GetString("GridControlStringId.DateFiltering_BeyondThisYearFilterName", resourceCulture);
            }
        }
    }
}
