namespace Worm.Ui.Wpf.Properties {
    internal partial class Resources {
        
        internal static string EditorStringId_CalculatorButtonCancel {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonCancel", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonClear {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonClear", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonDiv {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonDiv", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonEight {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonEight", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonEqual {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonEqual", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonFive {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonFive", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonFour {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonFour", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonFract {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonFract", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonMAdd {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonMAdd", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonMC {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonMC", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonMR {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonMR", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonMS {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonMS", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonMSub {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonMSub", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonMul {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonMul", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonNine {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonNine", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonOne {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonOne", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonPercent {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonPercent", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonSeven {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonSeven", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonSign {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonSign", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonSix {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonSix", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonSqrt {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonSqrt", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonSub {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonSub", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonThree {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonThree", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonTwo {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonTwo", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorButtonZero {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorButtonZero", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorDivisionByZeroError {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorDivisionByZeroError", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorError {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorError", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CalculatorInvalidInputError {
            get {
                return ResourceManager.GetString("EditorStringId.CalculatorInvalidInputError", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CameraAgainButtonCaption {
            get {
                return ResourceManager.GetString("EditorStringId.CameraAgainButtonCaption", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CameraBrightnessCaption {
            get {
                return ResourceManager.GetString("EditorStringId.CameraBrightnessCaption", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CameraCaptureButtonCaption {
            get {
                return ResourceManager.GetString("EditorStringId.CameraCaptureButtonCaption", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CameraContrastCaption {
            get {
                return ResourceManager.GetString("EditorStringId.CameraContrastCaption", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CameraDesaturateCaption {
            get {
                return ResourceManager.GetString("EditorStringId.CameraDesaturateCaption", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CameraDeviceCaption {
            get {
                return ResourceManager.GetString("EditorStringId.CameraDeviceCaption", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CameraRefreshButtonCaption {
            get {
                return ResourceManager.GetString("EditorStringId.CameraRefreshButtonCaption", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CameraResetButtonCaption {
            get {
                return ResourceManager.GetString("EditorStringId.CameraResetButtonCaption", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CameraResolutionCaption {
            get {
                return ResourceManager.GetString("EditorStringId.CameraResolutionCaption", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CameraSettingsCaption {
            get {
                return ResourceManager.GetString("EditorStringId.CameraSettingsCaption", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CameraTakePictureCaption {
            get {
                return ResourceManager.GetString("EditorStringId.CameraTakePictureCaption", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CameraTakePictureToolTip {
            get {
                return ResourceManager.GetString("EditorStringId.CameraTakePictureToolTip", resourceCulture);
            }
        }
        
        internal static string EditorStringId_Cancel {
            get {
                return ResourceManager.GetString("EditorStringId.Cancel", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CantModifySelectedDates {
            get {
                return ResourceManager.GetString("EditorStringId.CantModifySelectedDates", resourceCulture);
            }
        }
        
        internal static string EditorStringId_Caption_CommonCharactersToggleButton {
            get {
                return ResourceManager.GetString("EditorStringId.Caption_CommonCharactersToggleButton", resourceCulture);
            }
        }
        
        internal static string EditorStringId_Caption_SpecialCharactersToggleButton {
            get {
                return ResourceManager.GetString("EditorStringId.Caption_SpecialCharactersToggleButton", resourceCulture);
            }
        }
        
        internal static string EditorStringId_Caption_SymbolFormCharacterSet {
            get {
                return ResourceManager.GetString("EditorStringId.Caption_SymbolFormCharacterSet", resourceCulture);
            }
        }
        
        internal static string EditorStringId_Caption_SymbolFormFilter {
            get {
                return ResourceManager.GetString("EditorStringId.Caption_SymbolFormFilter", resourceCulture);
            }
        }
        
        internal static string EditorStringId_Caption_SymbolFormSearchByCode {
            get {
                return ResourceManager.GetString("EditorStringId.Caption_SymbolFormSearchByCode", resourceCulture);
            }
        }
        
        internal static string EditorStringId_Caption_UnicodeCategoryFormat {
            get {
                return ResourceManager.GetString("EditorStringId.Caption_UnicodeCategoryFormat", resourceCulture);
            }
        }
        
        internal static string EditorStringId_Caption_UnicodeCategoryOtherSymbol {
            get {
                return ResourceManager.GetString("EditorStringId.Caption_UnicodeCategoryOtherSymbol", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CaptionError {
            get {
                return ResourceManager.GetString("EditorStringId.CaptionError", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CheckChecked {
            get {
                return ResourceManager.GetString("EditorStringId.CheckChecked", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CheckIndeterminate {
            get {
                return ResourceManager.GetString("EditorStringId.CheckIndeterminate", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CheckUnchecked {
            get {
                return ResourceManager.GetString("EditorStringId.CheckUnchecked", resourceCulture);
            }
        }
        
        internal static string EditorStringId_Clear {
            get {
                return ResourceManager.GetString("EditorStringId.Clear", resourceCulture);
            }
        }
        
        internal static string EditorStringId_CMYK {
            get {
                return ResourceManager.GetString("EditorStringId.CMYK", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorEdit_AutomaticButtonCaption {
            get {
                return ResourceManager.GetString("EditorStringId.ColorEdit_AutomaticButtonCaption", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorEdit_ColorChooserWindowTitle {
            get {
                return ResourceManager.GetString("EditorStringId.ColorEdit_ColorChooserWindowTitle", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorEdit_DefaultColors_Black {
            get {
                return ResourceManager.GetString("EditorStringId.ColorEdit_DefaultColors_Black", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorEdit_DefaultColors_Blue {
            get {
                return ResourceManager.GetString("EditorStringId.ColorEdit_DefaultColors_Blue", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorEdit_DefaultColors_DarkBlue {
            get {
                return ResourceManager.GetString("EditorStringId.ColorEdit_DefaultColors_DarkBlue", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorEdit_DefaultColors_DarkRed {
            get {
                return ResourceManager.GetString("EditorStringId.ColorEdit_DefaultColors_DarkRed", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorEdit_DefaultColors_Green {
            get {
                return ResourceManager.GetString("EditorStringId.ColorEdit_DefaultColors_Green", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorEdit_DefaultColors_LightBlue {
            get {
                return ResourceManager.GetString("EditorStringId.ColorEdit_DefaultColors_LightBlue", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorEdit_DefaultColors_LightGreen {
            get {
                return ResourceManager.GetString("EditorStringId.ColorEdit_DefaultColors_LightGreen", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorEdit_DefaultColors_Orange {
            get {
                return ResourceManager.GetString("EditorStringId.ColorEdit_DefaultColors_Orange", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorEdit_DefaultColors_Purple {
            get {
                return ResourceManager.GetString("EditorStringId.ColorEdit_DefaultColors_Purple", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorEdit_DefaultColors_Red {
            get {
                return ResourceManager.GetString("EditorStringId.ColorEdit_DefaultColors_Red", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorEdit_DefaultColors_White {
            get {
                return ResourceManager.GetString("EditorStringId.ColorEdit_DefaultColors_White", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorEdit_DefaultColors_Yellow {
            get {
                return ResourceManager.GetString("EditorStringId.ColorEdit_DefaultColors_Yellow", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorEdit_MoreColorsButtonCaption {
            get {
                return ResourceManager.GetString("EditorStringId.ColorEdit_MoreColorsButtonCaption", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorEdit_NoColorButtonCaption {
            get {
                return ResourceManager.GetString("EditorStringId.ColorEdit_NoColorButtonCaption", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorEdit_RecentColorsCaption {
            get {
                return ResourceManager.GetString("EditorStringId.ColorEdit_RecentColorsCaption", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorEdit_StandardColorsCaption {
            get {
                return ResourceManager.GetString("EditorStringId.ColorEdit_StandardColorsCaption", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorEdit_ThemeColorsCaption {
            get {
                return ResourceManager.GetString("EditorStringId.ColorEdit_ThemeColorsCaption", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorPickerAlpha {
            get {
                return ResourceManager.GetString("EditorStringId.ColorPickerAlpha", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorPickerBlue {
            get {
                return ResourceManager.GetString("EditorStringId.ColorPickerBlue", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorPickerBrightness {
            get {
                return ResourceManager.GetString("EditorStringId.ColorPickerBrightness", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorPickerCyan {
            get {
                return ResourceManager.GetString("EditorStringId.ColorPickerCyan", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorPickerGreen {
            get {
                return ResourceManager.GetString("EditorStringId.ColorPickerGreen", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorPickerHue {
            get {
                return ResourceManager.GetString("EditorStringId.ColorPickerHue", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorPickerKeyColor {
            get {
                return ResourceManager.GetString("EditorStringId.ColorPickerKeyColor", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorPickerLightness {
            get {
                return ResourceManager.GetString("EditorStringId.ColorPickerLightness", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorPickerMagenta {
            get {
                return ResourceManager.GetString("EditorStringId.ColorPickerMagenta", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorPickerRed {
            get {
                return ResourceManager.GetString("EditorStringId.ColorPickerRed", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorPickerSaturation {
            get {
                return ResourceManager.GetString("EditorStringId.ColorPickerSaturation", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ColorPickerYellow {
            get {
                return ResourceManager.GetString("EditorStringId.ColorPickerYellow", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ConfirmationDialogCaption {
            get {
                return ResourceManager.GetString("EditorStringId.ConfirmationDialogCaption", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ConfirmationDialogMessage {
            get {
                return ResourceManager.GetString("EditorStringId.ConfirmationDialogMessage", resourceCulture);
            }
        }
        
        internal static string EditorStringId_Copy {
            get {
                return ResourceManager.GetString("EditorStringId.Copy", resourceCulture);
            }
        }
        
        internal static string EditorStringId_Cut {
            get {
                return ResourceManager.GetString("EditorStringId.Cut", resourceCulture);
            }
        }
        
        internal static string EditorStringId_DataTypeCharExample {
            get {
                return ResourceManager.GetString("EditorStringId.DataTypeCharExample", resourceCulture);
            }
        }
        
        internal static string EditorStringId_DataTypeStringExample {
            get {
                return ResourceManager.GetString("EditorStringId.DataTypeStringExample", resourceCulture);
            }
        }
        
        internal static string EditorStringId_DatePickerHours {
            get {
                return ResourceManager.GetString("EditorStringId.DatePickerHours", resourceCulture);
            }
        }
        
        internal static string EditorStringId_DatePickerMilliseconds {
            get {
                return ResourceManager.GetString("EditorStringId.DatePickerMilliseconds", resourceCulture);
            }
        }
        
        internal static string EditorStringId_DatePickerSeconds {
            get {
                return ResourceManager.GetString("EditorStringId.DatePickerSeconds", resourceCulture);
            }
        }
        
        internal static string EditorStringId_DisplayFormatGroupTypeCurrency {
            get {
                return ResourceManager.GetString("EditorStringId.DisplayFormatGroupTypeCurrency", resourceCulture);
            }
        }
        
        internal static string EditorStringId_DisplayFormatGroupTypeCustom {
            get {
                return ResourceManager.GetString("EditorStringId.DisplayFormatGroupTypeCustom", resourceCulture);
            }
        }
        
        internal static string EditorStringId_DisplayFormatGroupTypeDatetime {
            get {
                return ResourceManager.GetString("EditorStringId.DisplayFormatGroupTypeDatetime", resourceCulture);
            }
        }
        
        internal static string EditorStringId_DisplayFormatGroupTypeDefault {
            get {
                return ResourceManager.GetString("EditorStringId.DisplayFormatGroupTypeDefault", resourceCulture);
            }
        }
        
        internal static string EditorStringId_DisplayFormatGroupTypeNumber {
            get {
                return ResourceManager.GetString("EditorStringId.DisplayFormatGroupTypeNumber", resourceCulture);
            }
        }
        
        internal static string EditorStringId_DisplayFormatGroupTypePercent {
            get {
                return ResourceManager.GetString("EditorStringId.DisplayFormatGroupTypePercent", resourceCulture);
            }
        }
        
        internal static string EditorStringId_DisplayFormatGroupTypeSpecial {
            get {
                return ResourceManager.GetString("EditorStringId.DisplayFormatGroupTypeSpecial", resourceCulture);
            }
        }
        
        internal static string EditorStringId_DisplayFormatHelperWrongDisplayFormatValue {
            get {
                return ResourceManager.GetString("EditorStringId.DisplayFormatHelperWrongDisplayFormatValue", resourceCulture);
            }
        }
        
        internal static string EditorStringId_DisplayFormatNullValue {
            get {
                return ResourceManager.GetString("EditorStringId.DisplayFormatNullValue", resourceCulture);
            }
        }
        
        internal static string EditorStringId_DisplayFormatTextControlDisplayFormatText {
            get {
                return ResourceManager.GetString("EditorStringId.DisplayFormatTextControlDisplayFormatText", resourceCulture);
            }
        }
        
        internal static string EditorStringId_DisplayFormatTextControlExample {
            get {
                return ResourceManager.GetString("EditorStringId.DisplayFormatTextControlExample", resourceCulture);
            }
        }
        
        internal static string EditorStringId_DisplayFormatTextControlPrefix {
            get {
                return ResourceManager.GetString("EditorStringId.DisplayFormatTextControlPrefix", resourceCulture);
            }
        }
        
        internal static string EditorStringId_DisplayFormatTextControlSuffix {
            get {
                return ResourceManager.GetString("EditorStringId.DisplayFormatTextControlSuffix", resourceCulture);
            }
        }
        
        internal static string EditorStringId_EmptyItem {
            get {
                return ResourceManager.GetString("EditorStringId.EmptyItem", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Abs_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Abs_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Acos_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Acos_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_AddDays_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_AddDays_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_AddHours_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_AddHours_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_AddMilliSeconds_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_AddMilliSeconds_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_AddMinutes_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_AddMinutes_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_AddMonths_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_AddMonths_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_AddSeconds_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_AddSeconds_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_AddTicks_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_AddTicks_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_AddTimeSpan_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_AddTimeSpan_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_AddYears_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_AddYears_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_And_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_And_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Ascii_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Ascii_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Asin_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Asin_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Atn_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Atn_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Atn2_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Atn2_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_AvgAggregate_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_AvgAggregate_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Between_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Between_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_BigMul_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_BigMul_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_BitwiseAnd_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_BitwiseAnd_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_BitwiseOr_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_BitwiseOr_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_BitwiseXor_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_BitwiseXor_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Ceiling_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Ceiling_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Char_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Char_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_CharIndex_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_CharIndex_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_CharIndex3Param_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_CharIndex3Param_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Concat_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Concat_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Constants_Text {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Constants_Text", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Contains_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Contains_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Cos_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Cos_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Cosh_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Cosh_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_CountAggregate_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_CountAggregate_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_DateDiffDay_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_DateDiffDay_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_DateDiffHour_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_DateDiffHour_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_DateDiffMilliSecond_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_DateDiffMilliSecond_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_DateDiffMinute_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_DateDiffMinute_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_DateDiffMonth_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_DateDiffMonth_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_DateDiffSecond_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_DateDiffSecond_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_DateDiffTick_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_DateDiffTick_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_DateDiffYear_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_DateDiffYear_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Divide_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Divide_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_EndsWith_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_EndsWith_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Equal_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Equal_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_ExistsAggregate_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_ExistsAggregate_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Exp_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Exp_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_False_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_False_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Fields_Text {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Fields_Text", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Floor_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Floor_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Functions_Text {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Functions_Text", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_FunctionsSearch_NullText {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_FunctionsSearch_NullText", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_FunctionType_AggregateItems {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_FunctionType_AggregateItems", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_FunctionType_AllItems {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_FunctionType_AllItems", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_FunctionType_DateTimeItems {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_FunctionType_DateTimeItems", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_FunctionType_LogicalItems {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_FunctionType_LogicalItems", resourceCulture);
            }
        }
    }
}
