// Stand-in for DevExpress Printing localization (commercial, not served): only the members this project uses.
// The string ids are the ones this project's resources translate.
using DevExpress.Utils.Localization;

namespace DevExpress.Xpf.Printing
{
	public enum PrintingStringId
	{
		ReportManagerServiceWizard_PageOrientation, ReportManagerServiceWizard_PageSetup, ReportManagerServiceWizard_Paper,
		ReportManagerServiceWizard_PaperSize, ReportManagerServiceWizard_ReportUnits, ReportManagerServiceWizard_WindowTitle, RibbonPageCaption,
		RibbonPageGroup_Document, RibbonPageGroup_Export, RibbonPageGroup_File, RibbonPageGroup_Navigation, RibbonPageGroup_Print, RibbonPageGroup_Tools,
		RibbonPageGroup_View, RibbonPageGroup_Watermark, RibbonPageGroup_Zoom, Save, Save_Hint, Scaling, Scaling_Adjust_End_Label,
		Scaling_Adjust_Start_Label, Scaling_ComboBoxEdit_Validation_Error, Scaling_ComboBoxEdit_Validation_OutOfRange_Error, Scaling_Fit_End_Label,
		Scaling_Fit_Start_Label, Search, Search_EmptyResult, SelectTool, SendCsv, SendFile, SendImage, SendMht, SendPdf, SendRtf, SendTxt, SendXls,
		SendXlsx, SendXps, SomePages, StatusBarCaption, TextWatermarkTitle, Thumbnails, ToolBarCaption, True, Watermark, WatermarkClearAll,
		WatermarkFontBold, WatermarkFontItalic, WatermarkFontName, WatermarkFontSize, WatermarkImageHorizontalAlignment, WatermarkImageLoadError,
		WatermarkImageSizeMode, WatermarkImageTiling, WatermarkImageVerticalAlignment, WatermarkLoadImage, WatermarkPageRange, WatermarkPageRangeAllPages,
		WatermarkPageRangeHint, WatermarkPageRangePages, WatermarkPosition, WatermarkPositionBehind, WatermarkPositionInFront, WatermarkText,
		WatermarkTextColor, WatermarkTextDirection, WatermarkTitle, WatermarkTransparency, Zoom, ZoomDisplayFormat, ZoomToPageHeight, ZoomToPageWidth,
		ZoomToTwoPages, ZoomToWholePage, ZoomValueItemFormat, AllPages, Cancel, ClosePreview, Collate, Copies, Copy, CurrentPage, CurrentPageDisplayFormat,
		DecreaseZoom, DefaultPrintJobDescription, DocumentMap, DocumentSourceNotSupported, DuplexMode_Simplex, EditingFields, Error,
		Exception_NoPrinterFound, ExportCsv, ExportCsvToWindow, ExportDocx, ExportFile, ExportFile_Hint, ExportFileToWindow, ExportFormat, ExportHtm,
		ExportHtmToWindow, ExportImage, ExportImageToWindow, ExportMht, ExportMhtToWindow, ExportPdf, ExportPdfToWindow, ExportRtf, ExportRtfToWindow,
		ExportTxt, ExportTxtToWindow, ExportXls, ExportXlsToWindow, ExportXlsx, ExportXlsxToWindow, ExportXps, ExportXpsToWindow, False, FilePath,
		FirstPage, FirstPage_Hint, GoToPage, HandTool, IncreaseZoom, IncreaseZoom_Hint, Information, LastPage, LastPage_Hint, MoreOptions,
		Msg_EmptyDocument, MsgCaption, NavigationPane_DocumentMapTabCaption, NavigationPane_PagesTabCaption, NavigationPane_SearchBoxPlaceholder,
		NavigationPane_Title, NextPage, NextPage_Hint, OK, Open, Open_Hint, OpenFileAfterExport, PageLayout, PageRange, PageRangeHint, PagesArePrepared,
		PageSetup, PageSetup_Hint, PageSetupHeight, PageSetupInches, PageSetupMarginsBottom, PageSetupMarginsCaptionFormat, PageSetupMarginsLeft,
		PageSetupMarginsRight, PageSetupMarginsTop, PageSetupMillimeters, PageSetupOrientationCaption, PageSetupOrientationLandscape,
		PageSetupOrientationPortrait, PageSetupPaperCaption, PageSetupPaperSize, PageSetupPrinter, PageSetupPrinterCaption, PageSetupPrinterComment,
		PageSetupPrinterPort, PageSetupPrinterType, PageSetupSize, PageSetupWidth, PageSetupWindowTitle, PaperKind_A2, PaperKind_A3, PaperKind_A3Extra,
		PaperKind_A3ExtraTransverse, PaperKind_A3Rotated, PaperKind_A3Transverse, PaperKind_A4, PaperKind_A4Extra, PaperKind_A4Plus, PaperKind_A4Rotated,
		PaperKind_A4Small, PaperKind_A4Transverse, PaperKind_A5, PaperKind_A5Extra, PaperKind_A5Rotated, PaperKind_A5Transverse, PaperKind_A6,
		PaperKind_A6Rotated, PaperKind_APlus, PaperKind_B4, PaperKind_B4Envelope, PaperKind_B4JisRotated, PaperKind_B5, PaperKind_B5Envelope,
		PaperKind_B5Extra, PaperKind_B5JisRotated, PaperKind_B5Transverse, PaperKind_B6Envelope, PaperKind_B6Jis, PaperKind_B6JisRotated, PaperKind_BPlus,
		PaperKind_C3Envelope, PaperKind_C4Envelope, PaperKind_C5Envelope, PaperKind_C65Envelope, PaperKind_C6Envelope, PaperKind_CSheet, PaperKind_Custom,
		PaperKind_DLEnvelope, PaperKind_DSheet, PaperKind_ESheet, PaperKind_Executive, PaperKind_Folio, PaperKind_GermanLegalFanfold,
		PaperKind_GermanStandardFanfold, PaperKind_InviteEnvelope, PaperKind_IsoB4, PaperKind_ItalyEnvelope, PaperKind_JapaneseDoublePostcard,
		PaperKind_JapaneseDoublePostcardRotated, PaperKind_JapaneseEnvelopeChouNumber3, PaperKind_JapaneseEnvelopeChouNumber3Rotated,
		PaperKind_JapaneseEnvelopeChouNumber4, PaperKind_JapaneseEnvelopeChouNumber4Rotated, PaperKind_JapaneseEnvelopeKakuNumber2,
		PaperKind_JapaneseEnvelopeKakuNumber2Rotated, PaperKind_JapaneseEnvelopeKakuNumber3, PaperKind_JapaneseEnvelopeKakuNumber3Rotated,
		PaperKind_JapaneseEnvelopeYouNumber4, PaperKind_JapaneseEnvelopeYouNumber4Rotated, PaperKind_JapanesePostcard, PaperKind_JapanesePostcardRotated,
		PaperKind_Ledger, PaperKind_Legal, PaperKind_LegalExtra, PaperKind_Letter, PaperKind_LetterExtra, PaperKind_LetterExtraTransverse,
		PaperKind_LetterPlus, PaperKind_LetterRotated, PaperKind_LetterSmall, PaperKind_LetterTransverse, PaperKind_MonarchEnvelope, PaperKind_Note,
		PaperKind_Number10Envelope, PaperKind_Number11Envelope, PaperKind_Number12Envelope, PaperKind_Number14Envelope, PaperKind_Number9Envelope,
		PaperKind_PersonalEnvelope, PaperKind_Prc16K, PaperKind_Prc16KRotated, PaperKind_Prc32K, PaperKind_Prc32KBig, PaperKind_Prc32KBigRotated,
		PaperKind_Prc32KRotated, PaperKind_PrcEnvelopeNumber1, PaperKind_PrcEnvelopeNumber10, PaperKind_PrcEnvelopeNumber10Rotated,
		PaperKind_PrcEnvelopeNumber1Rotated, PaperKind_PrcEnvelopeNumber2, PaperKind_PrcEnvelopeNumber2Rotated, PaperKind_PrcEnvelopeNumber3,
		PaperKind_PrcEnvelopeNumber3Rotated, PaperKind_PrcEnvelopeNumber4, PaperKind_PrcEnvelopeNumber4Rotated, PaperKind_PrcEnvelopeNumber5,
		PaperKind_PrcEnvelopeNumber5Rotated, PaperKind_PrcEnvelopeNumber6, PaperKind_PrcEnvelopeNumber6Rotated, PaperKind_PrcEnvelopeNumber7,
		PaperKind_PrcEnvelopeNumber7Rotated, PaperKind_PrcEnvelopeNumber8, PaperKind_PrcEnvelopeNumber8Rotated, PaperKind_PrcEnvelopeNumber9,
		PaperKind_PrcEnvelopeNumber9Rotated, PaperKind_Quarto, PaperKind_Standard10x11, PaperKind_Standard10x14, PaperKind_Standard11x17,
		PaperKind_Standard12x11, PaperKind_Standard15x11, PaperKind_Standard9x11, PaperKind_Statement, PaperKind_Tabloid, PaperKind_TabloidExtra,
		PaperKind_USStandardFanfold, PaperSource, Parameters, ParametersReset, ParametersSubmit, PdfPasswordSecurityOptions_ChangingPermissions,
		PdfPasswordSecurityOptions_EnableCopying, PdfPasswordSecurityOptions_EnableScreenReaders, PdfPasswordSecurityOptions_OpenPassword,
		PdfPasswordSecurityOptions_OpenPasswordHeader, PdfPasswordSecurityOptions_Permissions, PdfPasswordSecurityOptions_PermissionsPassword,
		PdfPasswordSecurityOptions_PrintingPermissions, PdfPasswordSecurityOptions_RequireOpenPassword, PdfPasswordSecurityOptions_RestrictPermissions,
		PdfSignatureEditorWindow_Certificate, PdfSignatureEditorWindow_ContactInformation, PdfSignatureEditorWindow_Location,
		PdfSignatureEditorWindow_Reason, PdfSignatureEditorWindow_Title, PictureWatermarkTitle, Preferences, PreparingPages, PreviousPage,
		PreviousPage_Hint, Print, Print_Hint, PrintDirect, Printer, PrinterComment, PrinterLocation, PrinterQueue, PrinterStatus, PrintFilePath, PrintPdf,
		PrintPdf_Hint, PrintPreviewSettings, PrintPreviewTitle, PrintPreviewWindowCaption, PrintToFile, Refresh, RepeatPassword_OpenPassword,
		RepeatPassword_OpenPassword_Note, RepeatPassword_OpenPassword_Title, RepeatPassword_PermissionsPassword, RepeatPassword_PermissionsPassword_Note,
		RepeatPassword_PermissionsPassword_Title, ReportBehavior_DeleteDialogCaption, ReportBehavior_MenuDelete, ReportBehavior_MenuDesignReport,
		ReportBehavior_MenuEdit, ReportBehavior_MenuPrint, ReportBehavior_MenuRename, ReportBehavior_RenameDialogCaption,
		ReportBehavior_RenameDialogNameLabel, ReportBehavior_RibbonReportsCaption, ReportBehavior_SaveDialogCaption
	}

	public class PrintingLocalizer : XtraLocalizer<PrintingStringId> { }
}
