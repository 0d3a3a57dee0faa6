namespace Worm.Ui.Wpf.Properties {
    internal partial class Resources {
        internal static string PrintingStringId_PaperKind_A6Rotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_A6Rotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_APlus {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_APlus", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_B4 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_B4", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_B4Envelope {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_B4Envelope", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_B4JisRotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_B4JisRotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_B5 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_B5", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_B5Envelope {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_B5Envelope", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_B5Extra {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_B5Extra", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_B5JisRotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_B5JisRotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_B5Transverse {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_B5Transverse", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_B6Envelope {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_B6Envelope", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_B6Jis {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_B6Jis", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_B6JisRotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_B6JisRotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_BPlus {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_BPlus", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_C3Envelope {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_C3Envelope", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_C4Envelope {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_C4Envelope", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_C5Envelope {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_C5Envelope", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_C65Envelope {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_C65Envelope", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_C6Envelope {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_C6Envelope", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_CSheet {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_CSheet", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Custom {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Custom", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_DLEnvelope {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_DLEnvelope", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_DSheet {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_DSheet", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_ESheet {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_ESheet", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Executive {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Executive", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Folio {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Folio", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_GermanLegalFanfold {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_GermanLegalFanfold", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_GermanStandardFanfold {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_GermanStandardFanfold", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_InviteEnvelope {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_InviteEnvelope", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_IsoB4 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_IsoB4", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_ItalyEnvelope {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_ItalyEnvelope", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_JapaneseDoublePostcard {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_JapaneseDoublePostcard", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_JapaneseDoublePostcardRotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_JapaneseDoublePostcardRotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_JapaneseEnvelopeChouNumber3 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_JapaneseEnvelopeChouNumber3", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_JapaneseEnvelopeChouNumber3Rotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_JapaneseEnvelopeChouNumber3Rotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_JapaneseEnvelopeChouNumber4 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_JapaneseEnvelopeChouNumber4", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_JapaneseEnvelopeChouNumber4Rotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_JapaneseEnvelopeChouNumber4Rotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_JapaneseEnvelopeKakuNumber2 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_JapaneseEnvelopeKakuNumber2", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_JapaneseEnvelopeKakuNumber2Rotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_JapaneseEnvelopeKakuNumber2Rotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_JapaneseEnvelopeKakuNumber3 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_JapaneseEnvelopeKakuNumber3", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_JapaneseEnvelopeKakuNumber3Rotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_JapaneseEnvelopeKakuNumber3Rotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_JapaneseEnvelopeYouNumber4 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_JapaneseEnvelopeYouNumber4", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_JapaneseEnvelopeYouNumber4Rotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_JapaneseEnvelopeYouNumber4Rotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_JapanesePostcard {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_JapanesePostcard", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_JapanesePostcardRotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_JapanesePostcardRotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Ledger {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Ledger", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Legal {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Legal", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_LegalExtra {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_LegalExtra", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Letter {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Letter", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_LetterExtra {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_LetterExtra", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_LetterExtraTransverse {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_LetterExtraTransverse", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_LetterPlus {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_LetterPlus", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_LetterRotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_LetterRotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_LetterSmall {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_LetterSmall", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_LetterTransverse {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_LetterTransverse", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_MonarchEnvelope {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_MonarchEnvelope", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Note {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Note", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Number10Envelope {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Number10Envelope", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Number11Envelope {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Number11Envelope", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Number12Envelope {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Number12Envelope", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Number14Envelope {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Number14Envelope", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Number9Envelope {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Number9Envelope", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_PersonalEnvelope {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_PersonalEnvelope", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Prc16K {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Prc16K", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Prc16KRotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Prc16KRotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Prc32K {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Prc32K", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Prc32KBig {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Prc32KBig", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Prc32KBigRotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Prc32KBigRotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Prc32KRotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Prc32KRotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_PrcEnvelopeNumber1 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_PrcEnvelopeNumber1", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_PrcEnvelopeNumber10 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_PrcEnvelopeNumber10", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_PrcEnvelopeNumber10Rotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_PrcEnvelopeNumber10Rotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_PrcEnvelopeNumber1Rotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_PrcEnvelopeNumber1Rotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_PrcEnvelopeNumber2 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_PrcEnvelopeNumber2", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_PrcEnvelopeNumber2Rotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_PrcEnvelopeNumber2Rotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_PrcEnvelopeNumber3 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_PrcEnvelopeNumber3", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_PrcEnvelopeNumber3Rotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_PrcEnvelopeNumber3Rotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_PrcEnvelopeNumber4 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_PrcEnvelopeNumber4", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_PrcEnvelopeNumber4Rotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_PrcEnvelopeNumber4Rotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_PrcEnvelopeNumber5 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_PrcEnvelopeNumber5", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_PrcEnvelopeNumber5Rotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_PrcEnvelopeNumber5Rotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_PrcEnvelopeNumber6 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_PrcEnvelopeNumber6", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_PrcEnvelopeNumber6Rotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_PrcEnvelopeNumber6Rotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_PrcEnvelopeNumber7 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_PrcEnvelopeNumber7", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_PrcEnvelopeNumber7Rotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_PrcEnvelopeNumber7Rotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_PrcEnvelopeNumber8 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_PrcEnvelopeNumber8", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_PrcEnvelopeNumber8Rotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_PrcEnvelopeNumber8Rotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_PrcEnvelopeNumber9 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_PrcEnvelopeNumber9", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_PrcEnvelopeNumber9Rotated {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_PrcEnvelopeNumber9Rotated", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Quarto {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Quarto", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Standard10x11 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Standard10x11", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Standard10x14 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Standard10x14", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Standard11x17 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Standard11x17", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Standard12x11 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Standard12x11", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Standard15x11 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Standard15x11", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Standard9x11 {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Standard9x11", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Statement {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Statement", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_Tabloid {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_Tabloid", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_TabloidExtra {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_TabloidExtra", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperKind_USStandardFanfold {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperKind_USStandardFanfold", resourceCulture);
            }
        }
        internal static string PrintingStringId_PaperSource {
            get {
                return ResourceManager.GetString("PrintingStringId.PaperSource", resourceCulture);
            }
        }
        internal static string PrintingStringId_Parameters {
            get {
                return ResourceManager.GetString("PrintingStringId.Parameters", resourceCulture);
            }
        }
        internal static string PrintingStringId_ParametersReset {
            get {
                return ResourceManager.GetString("PrintingStringId.ParametersReset", resourceCulture);
            }
        }
        internal static string PrintingStringId_ParametersSubmit {
            get {
                return ResourceManager.GetString("PrintingStringId.ParametersSubmit", resourceCulture);
            }
        }
        internal static string PrintingStringId_PdfPasswordSecurityOptions_ChangingPermissions {
            get {
                return ResourceManager.GetString("PrintingStringId.PdfPasswordSecurityOptions_ChangingPermissions", resourceCulture);
            }
        }
        internal static string PrintingStringId_PdfPasswordSecurityOptions_EnableCopying {
            get {
                return ResourceManager.GetString("PrintingStringId.PdfPasswordSecurityOptions_EnableCopying", resourceCulture);
            }
        }
        internal static string PrintingStringId_PdfPasswordSecurityOptions_EnableScreenReaders {
            get {
                return ResourceManager.GetString("PrintingStringId.PdfPasswordSecurityOptions_EnableScreenReaders", resourceCulture);
            }
        }
        internal static string PrintingStringId_PdfPasswordSecurityOptions_OpenPassword {
            get {
                return ResourceManager.GetString("PrintingStringId.PdfPasswordSecurityOptions_OpenPassword", resourceCulture);
            }
        }
        internal static string PrintingStringId_PdfPasswordSecurityOptions_OpenPasswordHeader {
            get {
                return ResourceManager.GetString("PrintingStringId.PdfPasswordSecurityOptions_OpenPasswordHeader", resourceCulture);
            }
        }
        internal static string PrintingStringId_PdfPasswordSecurityOptions_Permissions {
            get {
                return ResourceManager.GetString("PrintingStringId.PdfPasswordSecurityOptions_Permissions", resourceCulture);
            }
        }
        internal static string PrintingStringId_PdfPasswordSecurityOptions_PermissionsPassword {
            get {
                return ResourceManager.GetString("PrintingStringId.PdfPasswordSecurityOptions_PermissionsPassword", resourceCulture);
            }
        }
        internal static string PrintingStringId_PdfPasswordSecurityOptions_PrintingPermissions {
            get {
                return ResourceManager.GetString("PrintingStringId.PdfPasswordSecurityOptions_PrintingPermissions", resourceCulture);
            }
        }
        internal static string PrintingStringId_PdfPasswordSecurityOptions_RequireOpenPassword {
            get {
                return ResourceManager.GetString("PrintingStringId.PdfPasswordSecurityOptions_RequireOpenPassword", resourceCulture);
            }
        }
        internal static string PrintingStringId_PdfPasswordSecurityOptions_RestrictPermissions {
            get {
                return ResourceManager.GetString("PrintingStringId.PdfPasswordSecurityOptions_RestrictPermissions", resourceCulture);
            }
        }
        internal static string PrintingStringId_PdfSignatureEditorWindow_Certificate {
            get {
                return ResourceManager.GetString("PrintingStringId.PdfSignatureEditorWindow_Certificate", resourceCulture);
            }
        }
        internal static string PrintingStringId_PdfSignatureEditorWindow_ContactInformation {
            get {
                return ResourceManager.GetString("PrintingStringId.PdfSignatureEditorWindow_ContactInformation", resourceCulture);
            }
        }
        internal static string PrintingStringId_PdfSignatureEditorWindow_Location {
            get {
                return ResourceManager.GetString("PrintingStringId.PdfSignatureEditorWindow_Location", resourceCulture);
            }
        }
        internal static string PrintingStringId_PdfSignatureEditorWindow_Reason {
            get {
                return ResourceManager.GetString("PrintingStringId.PdfSignatureEditorWindow_Reason", resourceCulture);
            }
        }
        internal static string PrintingStringId_PdfSignatureEditorWindow_Title {
            get {
                return ResourceManager.GetString("PrintingStringId.PdfSignatureEditorWindow_Title", resourceCulture);
            }
        }
        internal static string PrintingStringId_PictureWatermarkTitle {
            get {
                return ResourceManager.GetString("PrintingStringId.PictureWatermarkTitle", resourceCulture);
            }
        }
        internal static string PrintingStringId_Preferences {
            get {
                return ResourceManager.GetString("PrintingStringId.Preferences", resourceCulture);
            }
        }
        internal static string PrintingStringId_PreparingPages {
            get {
                return ResourceManager.GetString("PrintingStringId.PreparingPages", resourceCulture);
            }
        }
        internal static string PrintingStringId_PreviousPage {
            get {
                return ResourceManager.GetString("PrintingStringId.PreviousPage", resourceCulture);
            }
        }
        internal static string PrintingStringId_PreviousPage_Hint {
            get {
                return ResourceManager.GetString("PrintingStringId.PreviousPage_Hint", resourceCulture);
            }
        }
        internal static string PrintingStringId_Print {
            get {
                return ResourceManager.GetString("PrintingStringId.Print", resourceCulture);
            }
        }
        internal static string PrintingStringId_Print_Hint {
            get {
                return ResourceManager.GetString("PrintingStringId.Print_Hint", resourceCulture);
            }
        }
        internal static string PrintingStringId_PrintDirect {
            get {
                return ResourceManager.GetString("PrintingStringId.PrintDirect", resourceCulture);
            }
        }
        internal static string PrintingStringId_Printer {
            get {
                return ResourceManager.GetString("PrintingStringId.Printer", resourceCulture);
            }
        }
        internal static string PrintingStringId_PrinterComment {
            get {
                return ResourceManager.GetString("PrintingStringId.PrinterComment", resourceCulture);
            }
        }
        internal static string PrintingStringId_PrinterLocation {
            get {
                return ResourceManager.GetString("PrintingStringId.PrinterLocation", resourceCulture);
            }
        }
        internal static string PrintingStringId_PrinterQueue {
            get {
                return ResourceManager.GetString("PrintingStringId.PrinterQueue", resourceCulture);
            }
        }
        internal static string PrintingStringId_PrinterStatus {
            get {
                return ResourceManager.GetString("PrintingStringId.PrinterStatus", resourceCulture);
            }
        }
        internal static string PrintingStringId_PrintFilePath {
            get {
                return ResourceManager.GetString("PrintingStringId.PrintFilePath", resourceCulture);
            }
        }
        internal static string PrintingStringId_PrintPdf {
            get {
                return ResourceManager.GetString("PrintingStringId.PrintPdf", resourceCulture);
            }
        }
        internal static string PrintingStringId_PrintPdf_Hint {
            get {
                return ResourceManager.GetString("PrintingStringId.PrintPdf_Hint", resourceCulture);
            }
        }
        internal static string PrintingStringId_PrintPreviewSettings {
            get {
                return ResourceManager.GetString("PrintingStringId.PrintPreviewSettings", resourceCulture);
            }
        }
        internal static string PrintingStringId_PrintPreviewTitle {
            get {
                return ResourceManager.GetString("PrintingStringId.PrintPreviewTitle", resourceCulture);
            }
        }
        internal static string PrintingStringId_PrintPreviewWindowCaption {
            get {
                return ResourceManager.GetString("PrintingStringId.PrintPreviewWindowCaption", resourceCulture);
            }
        }
        internal static string PrintingStringId_PrintToFile {
            get {
                return ResourceManager.GetString("PrintingStringId.PrintToFile", resourceCulture);
            }
        }
        internal static string PrintingStringId_Refresh {
            get {
                return ResourceManager.GetString("PrintingStringId.Refresh", resourceCulture);
            }
        }
        internal static string PrintingStringId_RepeatPassword_OpenPassword {
            get {
                return ResourceManager.GetString("PrintingStringId.RepeatPassword_OpenPassword", resourceCulture);
            }
        }
        internal static string PrintingStringId_RepeatPassword_OpenPassword_Note {
            get {
                return ResourceManager.GetString("PrintingStringId.RepeatPassword_OpenPassword_Note", resourceCulture);
            }
        }
        internal static string PrintingStringId_RepeatPassword_OpenPassword_Title {
            get {
                return ResourceManager.GetString("PrintingStringId.RepeatPassword_OpenPassword_Title", resourceCulture);
            }
        }
        internal static string PrintingStringId_RepeatPassword_PermissionsPassword {
            get {
                return ResourceManager.GetString("PrintingStringId.RepeatPassword_PermissionsPassword", resourceCulture);
            }
        }
        internal static string PrintingStringId_RepeatPassword_PermissionsPassword_Note {
            get {
                return ResourceManager.GetString("PrintingStringId.RepeatPassword_PermissionsPassword_Note", resourceCulture);
            }
        }
        internal static string PrintingStringId_RepeatPassword_PermissionsPassword_Title {
            get {
                return ResourceManager.GetString("PrintingStringId.RepeatPassword_PermissionsPassword_Title", resourceCulture);
            }
        }
        internal static string PrintingStringId_ReportBehavior_DeleteDialogCaption {
            get {
                return ResourceManager.GetString("PrintingStringId.ReportBehavior_DeleteDialogCaption", resourceCulture);
            }
        }
        internal static string PrintingStringId_ReportBehavior_MenuDelete {
            get {
                return ResourceManager.GetString("PrintingStringId.ReportBehavior_MenuDelete", resourceCulture);
            }
        }
        internal static string PrintingStringId_ReportBehavior_MenuDesignReport {
            get {
                return ResourceManager.GetString("PrintingStringId.ReportBehavior_MenuDesignReport", resourceCulture);
            }
        }
        internal static string PrintingStringId_ReportBehavior_MenuEdit {
            get {
                return ResourceManager.GetString("PrintingStringId.ReportBehavior_MenuEdit", resourceCulture);
            }
        }
        internal static string PrintingStringId_ReportBehavior_MenuPrint {
            get {
                return ResourceManager.GetString("PrintingStringId.ReportBehavior_MenuPrint", resourceCulture);
            }
        }
        internal static string PrintingStringId_ReportBehavior_MenuRename {
            get {
                return ResourceManager.GetString("PrintingStringId.ReportBehavior_MenuRename", resourceCulture);
            }
        }
        internal static string PrintingStringId_ReportBehavior_RenameDialogCaption {
            get {
                return ResourceManager.GetString("PrintingStringId.ReportBehavior_RenameDialogCaption", resourceCulture);
            }
        }
        internal static string PrintingStringId_ReportBehavior_RenameDialogNameLabel {
            get {
                return ResourceManager.GetString("PrintingStringId.ReportBehavior_RenameDialogNameLabel", resourceCulture);
            }
        }
        internal static string PrintingStringId_ReportBehavior_RibbonReportsCaption {
            get {
                return ResourceManager.GetString("PrintingStringId.ReportBehavior_RibbonReportsCaption", resourceCulture);
            }
        }
        internal static string PrintingStringId_ReportBehavior_SaveDialogCaption {
            get {
                return ResourceManager.GetString("PrintingStringId.ReportBehavior_SaveDialogCaption", resourceCulture);
            }
        }
    }
}
