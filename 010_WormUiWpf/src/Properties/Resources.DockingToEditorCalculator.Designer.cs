namespace Worm.Ui.Wpf.Properties {
    internal partial class Resources {
        
        internal static string DockingStringId_DTLayoutPanelCaption {
            get {
                return ResourceManager.GetString("DockingStringId.DTLayoutPanelCaption", resourceCulture);
            }
        }
        
        internal static string DockingStringId_DTLoadLayoutWarning {
            get {
                return ResourceManager.GetString("DockingStringId.DTLoadLayoutWarning", resourceCulture);
            }
        }
        
        internal static string DockingStringId_DTLoadLayoutWarningCaption {
            get {
                return ResourceManager.GetString("DockingStringId.DTLoadLayoutWarningCaption", resourceCulture);
            }
        }
        
        internal static string DockingStringId_FloatingOperations {
            get {
                return ResourceManager.GetString("DockingStringId.FloatingOperations", resourceCulture);
            }
        }
        
        internal static string DockingStringId_LayoutControlItemCaptionFormat {
            get {
                return ResourceManager.GetString("DockingStringId.LayoutControlItemCaptionFormat", resourceCulture);
            }
        }
        
        internal static string DockingStringId_LayoutGroupCaptionFormat {
            get {
                return ResourceManager.GetString("DockingStringId.LayoutGroupCaptionFormat", resourceCulture);
            }
        }
        
        internal static string DockingStringId_LayoutPanelCaptionFormat {
            get {
                return ResourceManager.GetString("DockingStringId.LayoutPanelCaptionFormat", resourceCulture);
            }
        }
        
        internal static string DockingStringId_LoadLayoutOperation {
            get {
                return ResourceManager.GetString("DockingStringId.LoadLayoutOperation", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemAddDocument {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemAddDocument", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemAddPanel {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemAddPanel", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemAfterText {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemAfterText", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemAutoHide {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemAutoHide", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemBeforeText {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemBeforeText", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemBeginCustomization {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemBeginCustomization", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemBottom {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemBottom", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemCaptionLocation {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemCaptionLocation", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemClose {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemClose", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemCloseAllButThis {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemCloseAllButThis", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemClosedPanels {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemClosedPanels", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemCollapseGroup {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemCollapseGroup", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemCreateDefaultLayout {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemCreateDefaultLayout", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemDock {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemDock", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemDTCaptionLocation {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemDTCaptionLocation", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemDTGroupOrientation {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemDTGroupOrientation", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemDTGroupStyle {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemDTGroupStyle", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemEndCustomization {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemEndCustomization", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemExpandGroup {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemExpandGroup", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemFloat {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemFloat", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemGroupItems {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemGroupItems", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemGroupOrientation {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemGroupOrientation", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemHide {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemHide", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemHideCustomizationWindow {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemHideCustomizationWindow", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemHideDocument {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemHideDocument", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemHideItem {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemHideItem", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemHidePanel {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemHidePanel", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemHorizontal {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemHorizontal", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemHorizontalAlignment {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemHorizontalAlignment", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemHorizontalAlignmentCenter {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemHorizontalAlignmentCenter", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemHorizontalAlignmentLeft {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemHorizontalAlignmentLeft", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemHorizontalAlignmentRight {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemHorizontalAlignmentRight", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemHorizontalAlignmentStretch {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemHorizontalAlignmentStretch", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemLeft {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemLeft", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemMDIStyle {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemMDIStyle", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemMoveToNextTabGroup {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemMoveToNextTabGroup", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemMoveToPreviousTabGroup {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemMoveToPreviousTabGroup", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemNewHorizontalTabGroup {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemNewHorizontalTabGroup", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemNewVerticalTabGroup {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemNewVerticalTabGroup", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemPinTab {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemPinTab", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemRemoveAll {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemRemoveAll", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemRemoveDocument {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemRemoveDocument", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemRemoveItem {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemRemoveItem", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemRemovePanel {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemRemovePanel", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemRename {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemRename", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemResetCustomization {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemResetCustomization", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemResetLayout {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemResetLayout", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemRestoreItem {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemRestoreItem", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemRight {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemRight", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemShowCaption {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemShowCaption", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemShowCaptionImage {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemShowCaptionImage", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemShowControl {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemShowControl", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemShowCustomizationWindow {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemShowCustomizationWindow", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemStyle {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemStyle", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemStyleGroup {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemStyleGroup", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemStyleNoBorder {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemStyleNoBorder", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemTop {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemTop", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemUngroup {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemUngroup", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemVertical {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemVertical", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemVerticalAlignment {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemVerticalAlignment", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemVerticalAlignmentBottom {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemVerticalAlignmentBottom", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemVerticalAlignmentCenter {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemVerticalAlignmentCenter", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemVerticalAlignmentStretch {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemVerticalAlignmentStretch", resourceCulture);
            }
        }
        
        internal static string DockingStringId_MenuItemVerticalAlignmentTop {
            get {
                return ResourceManager.GetString("DockingStringId.MenuItemVerticalAlignmentTop", resourceCulture);
            }
        }
        
        internal static string DockingStringId_NewGroupCaption {
            get {
                return ResourceManager.GetString("DockingStringId.NewGroupCaption", resourceCulture);
            }
        }
        
        internal static string DockingStringId_NoItemSelected {
            get {
                return ResourceManager.GetString("DockingStringId.NoItemSelected", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ReplaceDialogTitle {
            get {
                return ResourceManager.GetString("DockingStringId.ReplaceDialogTitle", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ResetLayoutOperation {
            get {
                return ResourceManager.GetString("DockingStringId.ResetLayoutOperation", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ShowCustomizationPanel {
            get {
                return ResourceManager.GetString("DockingStringId.ShowCustomizationPanel", resourceCulture);
            }
        }
        
        internal static string DockingStringId_TabCaptionFormat {
            get {
                return ResourceManager.GetString("DockingStringId.TabCaptionFormat", resourceCulture);
            }
        }
        
        internal static string DockingStringId_TitleCustomizationForm {
            get {
                return ResourceManager.GetString("DockingStringId.TitleCustomizationForm", resourceCulture);
            }
        }
        
        internal static string DockingStringId_TitleHiddenItemsList {
            get {
                return ResourceManager.GetString("DockingStringId.TitleHiddenItemsList", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ToolTipChangeItemType {
            get {
                return ResourceManager.GetString("DockingStringId.ToolTipChangeItemType", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ToolTipCreateItem {
            get {
                return ResourceManager.GetString("DockingStringId.ToolTipCreateItem", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ToolTipDeleteItem {
            get {
                return ResourceManager.GetString("DockingStringId.ToolTipDeleteItem", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ToolTipEditCaption {
            get {
                return ResourceManager.GetString("DockingStringId.ToolTipEditCaption", resourceCulture);
            }
        }
        
        internal static string DockingStringId_WindowTitleFormat {
            get {
                return ResourceManager.GetString("DockingStringId.WindowTitleFormat", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_BarCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.BarCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CancelButtonCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CancelButtonCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandClockwiseRotateCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandClockwiseRotateCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandCloseCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandCloseCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandCloseDescription {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandCloseDescription", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandCloseFileCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandCloseFileCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandCopyCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandCopyCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandCounterClockwiseRotateCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandCounterClockwiseRotateCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandNextPageCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandNextPageCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandNextPageDescription {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandNextPageDescription", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandNextViewCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandNextViewCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandOpenCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandOpenCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandOpenDescription {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandOpenDescription", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandOpenFileCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandOpenFileCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandPreviousPageCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandPreviousPageCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandPreviousPageDescription {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandPreviousPageDescription", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandPreviousViewCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandPreviousViewCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandPrintFileCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandPrintFileCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandSaveAsCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandSaveAsCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandSetActualSizeZoomModeCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandSetActualSizeZoomModeCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandSetFitVisibleZoomModeCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandSetFitVisibleZoomModeCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandSetFitWidthZoomModeCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandSetFitWidthZoomModeCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandSetPageLevelZoomModeCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandSetPageLevelZoomModeCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandViewExactZoomListCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandViewExactZoomListCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandZoom100Caption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandZoom100Caption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandZoomCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandZoomCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandZoomDescription {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandZoomDescription", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandZoomInCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandZoomInCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_CommandZoomOutCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.CommandZoomOutCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_DefaultDocumentName {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.DefaultDocumentName", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_DocumentMapCollapseTopLevelCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.DocumentMapCollapseTopLevelCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_DocumentMapExpandCurrentCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.DocumentMapExpandCurrentCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_DocumentMapExpandTopLevelCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.DocumentMapExpandTopLevelCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_DocumentMapGoToCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.DocumentMapGoToCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_DocumentViewerInfiniteHeightExceptionMessage {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.DocumentViewerInfiniteHeightExceptionMessage", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_FileRibbonGroupCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.FileRibbonGroupCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_FindControlCaseSensitive {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.FindControlCaseSensitive", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_FindControlClose {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.FindControlClose", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_FindControlNext {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.FindControlNext", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_FindControlPrevious {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.FindControlPrevious", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_FindControlSearchCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.FindControlSearchCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_FindControlWholeWordsOnly {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.FindControlWholeWordsOnly", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_MessageErrorCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.MessageErrorCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_MessageSearchCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.MessageSearchCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_MessageSettingsCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.MessageSettingsCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_MessageShowFindTextCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.MessageShowFindTextCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_MessageShowFindTextHintCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.MessageShowFindTextHintCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_NavigationRibbonGroupCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.NavigationRibbonGroupCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_OpenFileDialogTitle {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.OpenFileDialogTitle", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_PrintDialogComment {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.PrintDialogComment", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_PrintDialogLocation {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.PrintDialogLocation", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_PrintDialogOrientation {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.PrintDialogOrientation", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_PrintDialogPageRangeAll {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.PrintDialogPageRangeAll", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_PrintDialogPrintButtonCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.PrintDialogPrintButtonCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_PrintDialogPrintOrientationAuto {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.PrintDialogPrintOrientationAuto", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_PrintDialogPrintOrientationLandscape {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.PrintDialogPrintOrientationLandscape", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_PrintDialogPrintOrientationPortrait {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.PrintDialogPrintOrientationPortrait", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_PrintDialogTitle {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.PrintDialogTitle", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_PropertiesCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.PropertiesCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_PropertiesDescriptionCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.PropertiesDescriptionCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_PropertiesFile {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.PropertiesFile", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_PropertiesLocation {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.PropertiesLocation", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_PropertiesSubject {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.PropertiesSubject", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_PropertiesTitle {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.PropertiesTitle", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_RotateRibbonGroupCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.RotateRibbonGroupCaption", resourceCulture);
            }
        }
        
        internal static string DocumentViewerStringId_ZoomRibbonGroupCaption {
            get {
                return ResourceManager.GetString("DocumentViewerStringId.ZoomRibbonGroupCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje obraz podobny do System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap down {
            get {
                object obj = ResourceManager.GetObject("down", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Wyszukuje obraz podobny do System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap dropBox {
            get {
                object obj = ResourceManager.GetObject("dropBox", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string DXMessageBoxStringId_Cancel {
            get {
                return ResourceManager.GetString("DXMessageBoxStringId.Cancel", resourceCulture);
            }
        }
        
        internal static string DXMessageBoxStringId_No {
            get {
                return ResourceManager.GetString("DXMessageBoxStringId.No", resourceCulture);
            }
        }
        
        internal static string DXMessageBoxStringId_Ok {
            get {
                return ResourceManager.GetString("DXMessageBoxStringId.Ok", resourceCulture);
            }
        }
        
        internal static string DXMessageBoxStringId_Yes {
            get {
                return ResourceManager.GetString("DXMessageBoxStringId.Yes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje obraz podobny do System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap dzielNaZasoby {
            get {
                object obj = ResourceManager.GetObject("dzielNaZasoby", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Wyszukuje obraz podobny do System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap edit {
            get {
                object obj = ResourceManager.GetObject("edit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string EditorStringId_Apply {
            get {
                return ResourceManager.GetString("EditorStringId.Apply", resourceCulture);
            }
        }
        
        internal static string EditorStringId_BrushEditCenter {
            get {
                return ResourceManager.GetString("EditorStringId.BrushEditCenter", resourceCulture);
            }
        }
        
        internal static string EditorStringId_BrushEditEndPoint {
            get {
                return ResourceManager.GetString("EditorStringId.BrushEditEndPoint", resourceCulture);
            }
        }
        
        internal static string EditorStringId_BrushEditNone {
            get {
                return ResourceManager.GetString("EditorStringId.BrushEditNone", resourceCulture);
            }
        }
        
        internal static string EditorStringId_BrushEditRadial {
            get {
                return ResourceManager.GetString("EditorStringId.BrushEditRadial", resourceCulture);
            }
        }
        
        internal static string EditorStringId_BrushEditSolid {
            get {
                return ResourceManager.GetString("EditorStringId.BrushEditSolid", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonAdd {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonAdd", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonBack {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonBack", resourceCulture);
            }
        }
    }
}
