namespace Worm.Ui.Wpf.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class Resources {

        /// <summary>
        ///   Looks up a localized string similar to Earlier.
        /// </summary>
        internal static string GridControlStringId_DateFiltering_EarlierFilterName {
            get {
                return ResourceManager.GetString("GridControlStringId.DateFiltering_EarlierFilterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Earlier this month.
        /// </summary>
        internal static string GridControlStringId_DateFiltering_EarlierThisMonthFilterName {
            get {
                return ResourceManager.GetString("GridControlStringId.DateFiltering_EarlierThisMonthFilterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Earlier this week.
        /// </summary>
        internal static string GridControlStringId_DateFiltering_EarlierThisWeekFilterName {
            get {
                return ResourceManager.GetString("GridControlStringId.DateFiltering_EarlierThisWeekFilterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Earlier this year.
        /// </summary>
        internal static string GridControlStringId_DateFiltering_EarlierThisYearFilterName {
            get {
                return ResourceManager.GetString("GridControlStringId.DateFiltering_EarlierThisYearFilterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Empty.
        /// </summary>
        internal static string GridControlStringId_DateFiltering_EmptyFilterName {
            get {
                return ResourceManager.GetString("GridControlStringId.DateFiltering_EmptyFilterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last week.
        /// </summary>
        internal static string GridControlStringId_DateFiltering_LastWeekFilterName {
            get {
                return ResourceManager.GetString("GridControlStringId.DateFiltering_LastWeekFilterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Later this week.
        /// </summary>
        internal static string GridControlStringId_DateFiltering_LaterThisWeekFilterName {
            get {
                return ResourceManager.GetString("GridControlStringId.DateFiltering_LaterThisWeekFilterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Later this year.
        /// </summary>
        internal static string GridControlStringId_DateFiltering_LaterThisYearFilterName {
            get {
                return ResourceManager.GetString("GridControlStringId.DateFiltering_LaterThisYearFilterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Next week.
        /// </summary>
        internal static string GridControlStringId_DateFiltering_NextWeekFilterName {
            get {
                return ResourceManager.GetString("GridControlStringId.DateFiltering_NextWeekFilterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Prior to this year.
        /// </summary>
        internal static string GridControlStringId_DateFiltering_PriorToThisYearFilterName {
            get {
                return ResourceManager.GetString("GridControlStringId.DateFiltering_PriorToThisYearFilterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This month.
        /// </summary>
        internal static string GridControlStringId_DateFiltering_ThisMonthFilterName {
            get {
                return ResourceManager.GetString("GridControlStringId.DateFiltering_ThisMonthFilterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This week.
        /// </summary>
        internal static string GridControlStringId_DateFiltering_ThisWeekFilterName {
            get {
                return ResourceManager.GetString("GridControlStringId.DateFiltering_ThisWeekFilterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Today.
        /// </summary>
        internal static string GridControlStringId_DateFiltering_TodayFilterName {
            get {
                return ResourceManager.GetString("GridControlStringId.DateFiltering_TodayFilterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tomorrow.
        /// </summary>
        internal static string GridControlStringId_DateFiltering_TomorrowFilterName {
            get {
                return ResourceManager.GetString("GridControlStringId.DateFiltering_TomorrowFilterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yesterday.
        /// </summary>
        internal static string GridControlStringId_DateFiltering_YesterdayFilterName {
            get {
                return ResourceManager.GetString("GridControlStringId.DateFiltering_YesterdayFilterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add a new row.
        /// </summary>
        internal static string GridControlStringId_DDExtensionsAddRows {
            get {
                return ResourceManager.GetString("GridControlStringId.DDExtensionsAddRows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot drop here.
        /// </summary>
        internal static string GridControlStringId_DDExtensionsCannotDropHere {
            get {
                return ResourceManager.GetString("GridControlStringId.DDExtensionsCannotDropHere", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move {0} rows.
        /// </summary>
        internal static string GridControlStringId_DDExtensionsDraggingMultipleRows {
            get {
                return ResourceManager.GetString("GridControlStringId.DDExtensionsDraggingMultipleRows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move one row.
        /// </summary>
        internal static string GridControlStringId_DDExtensionsDraggingOneRow {
            get {
                return ResourceManager.GetString("GridControlStringId.DDExtensionsDraggingOneRow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert after {0}.
        /// </summary>
        internal static string GridControlStringId_DDExtensionsInsertAfter {
            get {
                return ResourceManager.GetString("GridControlStringId.DDExtensionsInsertAfter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert before {0}.
        /// </summary>
        internal static string GridControlStringId_DDExtensionsInsertBefore {
            get {
                return ResourceManager.GetString("GridControlStringId.DDExtensionsInsertBefore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move to the {0} group.
        /// </summary>
        internal static string GridControlStringId_DDExtensionsMoveToGroup {
            get {
                return ResourceManager.GetString("GridControlStringId.DDExtensionsMoveToGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to row.
        /// </summary>
        internal static string GridControlStringId_DDExtensionsRow {
            get {
                return ResourceManager.GetString("GridControlStringId.DDExtensionsRow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Average: {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultGroupColumnSummaryFormatString_Avg {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultGroupColumnSummaryFormatString_Avg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Count: {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultGroupColumnSummaryFormatString_Count {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultGroupColumnSummaryFormatString_Count", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max: {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultGroupColumnSummaryFormatString_Max {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultGroupColumnSummaryFormatString_Max", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Min: {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultGroupColumnSummaryFormatString_Min {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultGroupColumnSummaryFormatString_Min", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sum: {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultGroupColumnSummaryFormatString_Sum {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultGroupColumnSummaryFormatString_Sum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultGroupColumnSummaryFormatStringInSameColumn_Avg {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultGroupColumnSummaryFormatStringInSameColumn_Avg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultGroupColumnSummaryFormatStringInSameColumn_Count {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultGroupColumnSummaryFormatStringInSameColumn_Count", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultGroupColumnSummaryFormatStringInSameColumn_Max {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultGroupColumnSummaryFormatStringInSameColumn_Max", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultGroupColumnSummaryFormatStringInSameColumn_Min {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultGroupColumnSummaryFormatStringInSameColumn_Min", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultGroupColumnSummaryFormatStringInSameColumn_Sum {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultGroupColumnSummaryFormatStringInSameColumn_Sum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Average: {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultGroupSummaryFormatString_Avg {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultGroupSummaryFormatString_Avg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Count: {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultGroupSummaryFormatString_Count {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultGroupSummaryFormatString_Count", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max: {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultGroupSummaryFormatString_Max {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultGroupSummaryFormatString_Max", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Min: {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultGroupSummaryFormatString_Min {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultGroupSummaryFormatString_Min", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sum: {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultGroupSummaryFormatString_Sum {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultGroupSummaryFormatString_Sum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Average: {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultTotalSummaryFormatString_Avg {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultTotalSummaryFormatString_Avg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Count: {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultTotalSummaryFormatString_Count {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultTotalSummaryFormatString_Count", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max: {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultTotalSummaryFormatString_Max {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultTotalSummaryFormatString_Max", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Min: {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultTotalSummaryFormatString_Min {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultTotalSummaryFormatString_Min", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sum: {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultTotalSummaryFormatString_Sum {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultTotalSummaryFormatString_Sum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultTotalSummaryFormatStringInSameColumn_Avg {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultTotalSummaryFormatStringInSameColumn_Avg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultTotalSummaryFormatStringInSameColumn_Count {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultTotalSummaryFormatStringInSameColumn_Count", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultTotalSummaryFormatStringInSameColumn_Max {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultTotalSummaryFormatStringInSameColumn_Max", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0:n}.
        /// </summary>
        internal static string GridControlStringId_DefaultTotalSummaryFormatStringInSameColumn_Sum {
            get {
                return ResourceManager.GetString("GridControlStringId.DefaultTotalSummaryFormatStringInSameColumn_Sum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        internal static string GridControlStringId_EditForm_Cancel {
            get {
                return ResourceManager.GetString("GridControlStringId.EditForm_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to _Cancel.
        /// </summary>
        internal static string GridControlStringId_EditForm_CancelButton {
            get {
                return ResourceManager.GetString("GridControlStringId.EditForm_CancelButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Row has been modified.
        /// </summary>
        internal static string GridControlStringId_EditForm_Modified {
            get {
                return ResourceManager.GetString("GridControlStringId.EditForm_Modified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to _Update.
        /// </summary>
        internal static string GridControlStringId_EditForm_UpdateButton {
            get {
                return ResourceManager.GetString("GridControlStringId.EditForm_UpdateButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        internal static string GridControlStringId_EditForm_Warning {
            get {
                return ResourceManager.GetString("GridControlStringId.EditForm_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;val&gt; '{1}' for '{0}' column.
        ///{2}.
        /// </summary>
        internal static string GridControlStringId_ErrorPanelTextFormatString {
            get {
                return ResourceManager.GetString("GridControlStringId.ErrorPanelTextFormatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        internal static string GridControlStringId_ErrorWindowTitle {
            get {
                return ResourceManager.GetString("GridControlStringId.ErrorWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear Filter.
        /// </summary>
        internal static string GridControlStringId_ExcelColumnFilterPopupClearFilter {
            get {
                return ResourceManager.GetString("GridControlStringId.ExcelColumnFilterPopupClearFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to to.
        /// </summary>
        internal static string GridControlStringId_ExcelColumnFilterPopupFilterBetweenTo {
            get {
                return ResourceManager.GetString("GridControlStringId.ExcelColumnFilterPopupFilterBetweenTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter Rules.
        /// </summary>
        internal static string GridControlStringId_ExcelColumnFilterPopupFilterRulesTabCaption {
            get {
                return ResourceManager.GetString("GridControlStringId.ExcelColumnFilterPopupFilterRulesTabCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search.
        /// </summary>
        internal static string GridControlStringId_ExcelColumnFilterPopupSearchNullText {
            get {
                return ResourceManager.GetString("GridControlStringId.ExcelColumnFilterPopupSearchNullText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search All.
        /// </summary>
        internal static string GridControlStringId_ExcelColumnFilterPopupSearchNullTextAll {
            get {
                return ResourceManager.GetString("GridControlStringId.ExcelColumnFilterPopupSearchNullTextAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search dates.
        /// </summary>
        internal static string GridControlStringId_ExcelColumnFilterPopupSearchNullTextDate {
            get {
                return ResourceManager.GetString("GridControlStringId.ExcelColumnFilterPopupSearchNullTextDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search months.
        /// </summary>
        internal static string GridControlStringId_ExcelColumnFilterPopupSearchNullTextMonth {
            get {
                return ResourceManager.GetString("GridControlStringId.ExcelColumnFilterPopupSearchNullTextMonth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All.
        /// </summary>
        internal static string GridControlStringId_ExcelColumnFilterPopupSearchScopeAll {
            get {
                return ResourceManager.GetString("GridControlStringId.ExcelColumnFilterPopupSearchScopeAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Days.
        /// </summary>
        internal static string GridControlStringId_ExcelColumnFilterPopupSearchScopeDay {
            get {
                return ResourceManager.GetString("GridControlStringId.ExcelColumnFilterPopupSearchScopeDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Months.
        /// </summary>
        internal static string GridControlStringId_ExcelColumnFilterPopupSearchScopeMonth {
            get {
                return ResourceManager.GetString("GridControlStringId.ExcelColumnFilterPopupSearchScopeMonth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Years.
        /// </summary>
        internal static string GridControlStringId_ExcelColumnFilterPopupSearchScopeYear {
            get {
                return ResourceManager.GetString("GridControlStringId.ExcelColumnFilterPopupSearchScopeYear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select {0}.
        /// </summary>
        internal static string GridControlStringId_ExcelColumnFilterPopupSelectDate {
            get {
                return ResourceManager.GetString("GridControlStringId.ExcelColumnFilterPopupSelectDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter Editor.
        /// </summary>
        internal static string GridControlStringId_FilterEditorTitle {
            get {
                return ResourceManager.GetString("GridControlStringId.FilterEditorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use {0} to display summaries.
        /// </summary>
        internal static string GridControlStringId_FilterPanelCaptionFormatStringForMasterDetail {
            get {
                return ResourceManager.GetString("GridControlStringId.FilterPanelCaptionFormatStringForMasterDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Collapse.
        /// </summary>
        internal static string GridControlStringId_GridCardCollapseButtonTooltip {
            get {
                return ResourceManager.GetString("GridControlStringId.GridCardCollapseButtonTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expand.
        /// </summary>
        internal static string GridControlStringId_GridCardExpandButtonTooltip {
            get {
                return ResourceManager.GetString("GridControlStringId.GridCardExpandButtonTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Drag a column header here to group by that column.
        /// </summary>
        internal static string GridControlStringId_GridGroupPanelText {
            get {
                return ResourceManager.GetString("GridControlStringId.GridGroupPanelText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}: {1} ({2}).
        /// </summary>
        internal static string GridControlStringId_GridGroupRowDisplayTextFormat {
            get {
                return ResourceManager.GetString("GridControlStringId.GridGroupRowDisplayTextFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click here to add a new row.
        /// </summary>
        internal static string GridControlStringId_GridNewRowText {
            get {
                return ResourceManager.GetString("GridControlStringId.GridNewRowText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Today;Yesterday;Last Week;Earlier.
        /// </summary>
        internal static string GridControlStringId_GridOutlookIntervals {
            get {
                return ResourceManager.GetString("GridControlStringId.GridOutlookIntervals", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There are no {0} items to display
        ///Use {1} to display summaries.
        /// </summary>
        internal static string GridControlStringId_GroupPanelDisplayFormatStringForMasterDetail {
            get {
                return ResourceManager.GetString("GridControlStringId.GroupPanelDisplayFormatStringForMasterDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit Group Summaries.
        /// </summary>
        internal static string GridControlStringId_GroupSummaryEditorFormCaption {
            get {
                return ResourceManager.GetString("GridControlStringId.GroupSummaryEditorFormCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An invalid row is detected..
        /// </summary>
        internal static string GridControlStringId_InvalidRowExceptionMessage {
            get {
                return ResourceManager.GetString("GridControlStringId.InvalidRowExceptionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The text you entered is not valid..
        /// </summary>
        internal static string GridControlStringId_InvalidValueErrorMessage {
            get {
                return ResourceManager.GetString("GridControlStringId.InvalidValueErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load More.
        /// </summary>
        internal static string GridControlStringId_LoadingRowLoadMore {
            get {
                return ResourceManager.GetString("GridControlStringId.LoadingRowLoadMore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Retry.
        /// </summary>
        internal static string GridControlStringId_LoadingRowRetry {
            get {
                return ResourceManager.GetString("GridControlStringId.LoadingRowRetry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BestFit.
        /// </summary>
        internal static string GridControlStringId_MenuColumnBestFit {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnBestFit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Best Fit (all columns).
        /// </summary>
        internal static string GridControlStringId_MenuColumnBestFitColumns {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnBestFitColumns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear Filter.
        /// </summary>
        internal static string GridControlStringId_MenuColumnClearFilter {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnClearFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear sorting.
        /// </summary>
        internal static string GridControlStringId_MenuColumnClearSorting {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnClearSorting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A Date Occurring.
        /// </summary>
        internal static string GridControlStringId_MenuColumnConditionalFormatting_HighlightCellsRules_ADateOccurring {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnConditionalFormatting_HighlightCellsRules_ADateOccurring", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter Editor.
        /// </summary>
        internal static string GridControlStringId_MenuColumnFilterEditor {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnFilterEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Freeze to the left.
        /// </summary>
        internal static string GridControlStringId_MenuColumnFixedLeft {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnFixedLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Don't freeze.
        /// </summary>
        internal static string GridControlStringId_MenuColumnFixedNone {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnFixedNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Freeze to the right.
        /// </summary>
        internal static string GridControlStringId_MenuColumnFixedRight {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnFixedRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Columns Freezing.
        /// </summary>
        internal static string GridControlStringId_MenuColumnFixedStyle {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnFixedStyle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Группировать по этому столбцу.
        /// </summary>
        internal static string GridControlStringId_MenuColumnGroup {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group Interval.
        /// </summary>
        internal static string GridControlStringId_MenuColumnGroupInterval {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnGroupInterval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Day.
        /// </summary>
        internal static string GridControlStringId_MenuColumnGroupIntervalDay {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnGroupIntervalDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Month.
        /// </summary>
        internal static string GridControlStringId_MenuColumnGroupIntervalMonth {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnGroupIntervalMonth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        internal static string GridControlStringId_MenuColumnGroupIntervalNone {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnGroupIntervalNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Smart.
        /// </summary>
        internal static string GridControlStringId_MenuColumnGroupIntervalSmart {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnGroupIntervalSmart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Year.
        /// </summary>
        internal static string GridControlStringId_MenuColumnGroupIntervalYear {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnGroupIntervalYear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit Group Summaries.
        /// </summary>
        internal static string GridControlStringId_MenuColumnGroupSummaryEditor {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnGroupSummaryEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}: {1} ({2}) .
        /// </summary>
        internal static string GridControlStringId_MenuColumnGroupSummarySortFormat {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnGroupSummarySortFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hide Column Chooser.
        /// </summary>
        internal static string GridControlStringId_MenuColumnHideColumnBandChooser {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnHideColumnBandChooser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hide Column Chooser.
        /// </summary>
        internal static string GridControlStringId_MenuColumnHideColumnChooser {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnHideColumnChooser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hide Group Panel.
        /// </summary>
        internal static string GridControlStringId_MenuColumnHideGroupPanel {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnHideGroupPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hide Find Panel.
        /// </summary>
        internal static string GridControlStringId_MenuColumnHideSearchPanel {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnHideSearchPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reset Group Summary Sort.
        /// </summary>
        internal static string GridControlStringId_MenuColumnResetGroupSummarySort {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnResetGroupSummarySort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show Column Chooser.
        /// </summary>
        internal static string GridControlStringId_MenuColumnShowColumnBandChooser {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnShowColumnBandChooser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show Column Chooser.
        /// </summary>
        internal static string GridControlStringId_MenuColumnShowColumnChooser {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnShowColumnChooser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show Group Panel.
        /// </summary>
        internal static string GridControlStringId_MenuColumnShowGroupPanel {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnShowGroupPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show Find Panel.
        /// </summary>
        internal static string GridControlStringId_MenuColumnShowSearchPanel {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnShowSearchPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sort Smallest to Largest.
        /// </summary>
        internal static string GridControlStringId_MenuColumnSortAscending {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnSortAscending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Smallest to Largest.
        /// </summary>
        internal static string GridControlStringId_MenuColumnSortBySummaryAscending {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnSortBySummaryAscending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to By Average.
        /// </summary>
        internal static string GridControlStringId_MenuColumnSortBySummaryAverage {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnSortBySummaryAverage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to By Count.
        /// </summary>
        internal static string GridControlStringId_MenuColumnSortBySummaryCount {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnSortBySummaryCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Largest to Smallest.
        /// </summary>
        internal static string GridControlStringId_MenuColumnSortBySummaryDescending {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnSortBySummaryDescending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to By Max.
        /// </summary>
        internal static string GridControlStringId_MenuColumnSortBySummaryMax {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnSortBySummaryMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to By Min.
        /// </summary>
        internal static string GridControlStringId_MenuColumnSortBySummaryMin {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnSortBySummaryMin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to By Sum.
        /// </summary>
        internal static string GridControlStringId_MenuColumnSortBySummarySum {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnSortBySummarySum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sort Largest to Smallest.
        /// </summary>
        internal static string GridControlStringId_MenuColumnSortDescending {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnSortDescending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sort by summaries.
        /// </summary>
        internal static string GridControlStringId_MenuColumnSortGroupBySummaryMenu {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnSortGroupBySummaryMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expression Editor.
        /// </summary>
        internal static string GridControlStringId_MenuColumnUnboundExpressionEditor {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnUnboundExpressionEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Разгруппировать по этому столбцу.
        /// </summary>
        internal static string GridControlStringId_MenuColumnUnGroup {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuColumnUnGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Average.
        /// </summary>
        internal static string GridControlStringId_MenuFooterAverage {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuFooterAverage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Count.
        /// </summary>
        internal static string GridControlStringId_MenuFooterCount {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuFooterCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Custom.
        /// </summary>
        internal static string GridControlStringId_MenuFooterCustom {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuFooterCustom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Customize.
        /// </summary>
        internal static string GridControlStringId_MenuFooterCustomize {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuFooterCustomize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max.
        /// </summary>
        internal static string GridControlStringId_MenuFooterMax {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuFooterMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Min.
        /// </summary>
        internal static string GridControlStringId_MenuFooterMin {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuFooterMin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RowCount.
        /// </summary>
        internal static string GridControlStringId_MenuFooterRowCount {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuFooterRowCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sum.
        /// </summary>
        internal static string GridControlStringId_MenuFooterSum {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuFooterSum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear Grouping.
        /// </summary>
        internal static string GridControlStringId_MenuGroupPanelClearGrouping {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuGroupPanelClearGrouping", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Collapse All.
        /// </summary>
        internal static string GridControlStringId_MenuGroupPanelFullCollapse {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuGroupPanelFullCollapse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expand All.
        /// </summary>
        internal static string GridControlStringId_MenuGroupPanelFullExpand {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuGroupPanelFullExpand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bottom.
        /// </summary>
        internal static string GridControlStringId_MenuRowFixedBottom {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuRowFixedBottom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Don't freeze.
        /// </summary>
        internal static string GridControlStringId_MenuRowFixedNone {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuRowFixedNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Top.
        /// </summary>
        internal static string GridControlStringId_MenuRowFixedTop {
            get {
                return ResourceManager.GetString("GridControlStringId.MenuRowFixedTop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New Row.
        /// </summary>
        internal static string GridControlStringId_NavigationAddNewRow {
            get {
                return ResourceManager.GetString("GridControlStringId.NavigationAddNewRow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete Row.
        /// </summary>
        internal static string GridControlStringId_NavigationDeleteFocusedRow {
            get {
                return ResourceManager.GetString("GridControlStringId.NavigationDeleteFocusedRow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit Row.
        /// </summary>
        internal static string GridControlStringId_NavigationEditFocusedRow {
            get {
                return ResourceManager.GetString("GridControlStringId.NavigationEditFocusedRow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to First Row.
        /// </summary>
        internal static string GridControlStringId_NavigationMoveFirstRow {
            get {
                return ResourceManager.GetString("GridControlStringId.NavigationMoveFirstRow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last Row.
        /// </summary>
        internal static string GridControlStringId_NavigationMoveLastRow {
            get {
                return ResourceManager.GetString("GridControlStringId.NavigationMoveLastRow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Next Page.
        /// </summary>
        internal static string GridControlStringId_NavigationMoveNextPage {
            get {
                return ResourceManager.GetString("GridControlStringId.NavigationMoveNextPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Next Row.
        /// </summary>
        internal static string GridControlStringId_NavigationMoveNextRow {
            get {
                return ResourceManager.GetString("GridControlStringId.NavigationMoveNextRow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous Page.
        /// </summary>
        internal static string GridControlStringId_NavigationMovePrevPage {
            get {
                return ResourceManager.GetString("GridControlStringId.NavigationMovePrevPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous Row.
        /// </summary>
        internal static string GridControlStringId_NavigationMovePrevRow {
            get {
                return ResourceManager.GetString("GridControlStringId.NavigationMovePrevRow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Record {0} of {1}.
        /// </summary>
        internal static string GridControlStringId_NavigationRecord {
            get {
                return ResourceManager.GetString("GridControlStringId.NavigationRecord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to (All).
        /// </summary>
        internal static string GridControlStringId_PopupFilterAll {
            get {
                return ResourceManager.GetString("GridControlStringId.PopupFilterAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to (Blanks).
        /// </summary>
        internal static string GridControlStringId_PopupFilterBlanks {
            get {
                return ResourceManager.GetString("GridControlStringId.PopupFilterBlanks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to (Non blanks).
        /// </summary>
        internal static string GridControlStringId_PopupFilterNonBlanks {
            get {
                return ResourceManager.GetString("GridControlStringId.PopupFilterNonBlanks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to _Cancel.
        /// </summary>
        internal static string GridControlStringId_ProgressWindowCancel {
            get {
                return ResourceManager.GetString("GridControlStringId.ProgressWindowCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Grouping.
        /// </summary>
        internal static string GridControlStringId_ProgressWindowTitle {
            get {
                return ResourceManager.GetString("GridControlStringId.ProgressWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Items.
        /// </summary>
        internal static string GridControlStringId_SummaryEditorFormItemsTabCaption {
            get {
                return ResourceManager.GetString("GridControlStringId.SummaryEditorFormItemsTabCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move Down.
        /// </summary>
        internal static string GridControlStringId_SummaryEditorFormMoveItemDownCaption {
            get {
                return ResourceManager.GetString("GridControlStringId.SummaryEditorFormMoveItemDownCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move Up.
        /// </summary>
        internal static string GridControlStringId_SummaryEditorFormMoveItemUpCaption {
            get {
                return ResourceManager.GetString("GridControlStringId.SummaryEditorFormMoveItemUpCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Order and Alignment.
        /// </summary>
        internal static string GridControlStringId_SummaryEditorFormOrderAndAlignmentTabCaption {
            get {
                return ResourceManager.GetString("GridControlStringId.SummaryEditorFormOrderAndAlignmentTabCaption", resourceCulture);
            }
        }
    }
}
