// Stand-in for DevExpress Docking localization (commercial, not served): only the members this project uses.
// The string ids are the ones this project's resources translate.
using DevExpress.Utils.Localization;

namespace DevExpress.Xpf.Docking.Base
{
	public enum DockingStringId
	{
		AutoHideOperations, ButtonCreateLayoutItemDetails, ButtonDoNothing, ButtonNewLayoutItemFormat, ButtonReplaceControl, ButtonReplaceControlDetails,
		ButtonRestore, ButtonSave, CheckBoxAskNextTime, CheckBoxShowInvisibleItems, ClosedPanelsCategory, CloseOperations, ControlButtonAutoHide,
		ControlButtonClose, ControlButtonCollapse, ControlButtonExpand, ControlButtonHide, ControlButtonMaximize, ControlButtonMinimize,
		ControlButtonRestore, ControlButtonScrollNext, ControlButtonScrollPrev, DefaultEmptySpaceContent, DefaultLabelContent, DefaultSeparatorContent,
		DefaultSplitterContent, DockingOperations, DocumentSelectorDocuments, DocumentSelectorPanels, DTDocumentPanelCaption, DTEmptyGroupText,
		DTLayoutPanelCaption, DTLoadLayoutWarning, DTLoadLayoutWarningCaption, FloatingOperations, LayoutControlItemCaptionFormat, LayoutGroupCaptionFormat,
		LayoutPanelCaptionFormat, LoadLayoutOperation, MenuItemAddDocument, MenuItemAddPanel, MenuItemAfterText, MenuItemAutoHide, MenuItemBeforeText,
		MenuItemBeginCustomization, MenuItemBottom, MenuItemCaptionLocation, MenuItemClose, MenuItemCloseAllButThis, MenuItemClosedPanels,
		MenuItemCollapseGroup, MenuItemCreateDefaultLayout, MenuItemDock, MenuItemDTCaptionLocation, MenuItemDTGroupOrientation, MenuItemDTGroupStyle,
		MenuItemEndCustomization, MenuItemExpandGroup, MenuItemFloat, MenuItemGroupItems, MenuItemGroupOrientation, MenuItemHide,
		MenuItemHideCustomizationWindow, MenuItemHideDocument, MenuItemHideItem, MenuItemHidePanel, MenuItemHorizontal, MenuItemHorizontalAlignment,
		MenuItemHorizontalAlignmentCenter, MenuItemHorizontalAlignmentLeft, MenuItemHorizontalAlignmentRight, MenuItemHorizontalAlignmentStretch,
		MenuItemLeft, MenuItemMDIStyle, MenuItemMoveToNextTabGroup, MenuItemMoveToPreviousTabGroup, MenuItemNewHorizontalTabGroup,
		MenuItemNewVerticalTabGroup, MenuItemPinTab, MenuItemRemoveAll, MenuItemRemoveDocument, MenuItemRemoveItem, MenuItemRemovePanel, MenuItemRename,
		MenuItemResetCustomization, MenuItemResetLayout, MenuItemRestoreItem, MenuItemRight, MenuItemShowCaption, MenuItemShowCaptionImage,
		MenuItemShowControl, MenuItemShowCustomizationWindow, MenuItemStyle, MenuItemStyleGroup, MenuItemStyleNoBorder, MenuItemTop, MenuItemUngroup,
		MenuItemVertical, MenuItemVerticalAlignment, MenuItemVerticalAlignmentBottom, MenuItemVerticalAlignmentCenter, MenuItemVerticalAlignmentStretch,
		MenuItemVerticalAlignmentTop, NewGroupCaption, NoItemSelected, ReplaceDialogTitle, ResetLayoutOperation, ShowCustomizationPanel, TabCaptionFormat,
		TitleCustomizationForm, TitleHiddenItemsList, ToolTipChangeItemType, ToolTipCreateItem, ToolTipDeleteItem, ToolTipEditCaption, WindowTitleFormat
	}

	public class DockingLocalizer : XtraLocalizer<DockingStringId> { }
}
