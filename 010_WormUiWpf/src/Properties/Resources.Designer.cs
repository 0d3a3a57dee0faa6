namespace Worm.Ui.Wpf.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal partial class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Worm.Ui.Wpf.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to the SQL highlighting definition (.xshd).
        /// </summary>
        internal static string avaloneditsql {
            get {
                return ResourceManager.GetString("avaloneditsql", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_ApplySameAppearance {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_ApplySameAppearance", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_ApplyToRow {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_ApplyToRow", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_BeginningWith {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_BeginningWith", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_Below {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_Below", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_BelowMode {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_BelowMode", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_Between {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_Between", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_Blanks {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_Blanks", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_Bottom {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_Bottom", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_CellsContainDescription {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_CellsContainDescription", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_CellValue {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_CellValue", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_ClearButtonDescription {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_ClearButtonDescription", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_Containing {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_Containing", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_ContainTitle {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_ContainTitle", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_CustomFormat {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_CustomFormat", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_CustomIconGroup {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_CustomIconGroup", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_DataBar {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_DataBar", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_DataBarBorder {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_DataBarBorder", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_DataBarColor {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_DataBarColor", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_DataBarFill {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_DataBarFill", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_DataBarNegative {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_DataBarNegative", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_DataBarNoBorder {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_DataBarNoBorder", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_DataBarPositive {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_DataBarPositive", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_Date {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_Date", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_DatesOccurring {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_DatesOccurring", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_DeleteButtonDescription {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_DeleteButtonDescription", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_Down {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_Down", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_EditButtonDescription {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_EditButtonDescription", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_EditFormattingRule {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_EditFormattingRule", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_EditRuleDescription {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_EditRuleDescription", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_EndingWith {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_EndingWith", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_EqualTo {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_EqualTo", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_ExpressionMode {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_ExpressionMode", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_FieldNameMode {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_FieldNameMode", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_Fill {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_Fill", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_FillModeGradient {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_FillModeGradient", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_FillModeSolid {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_FillModeSolid", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_FilterAll {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_FilterAll", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_Font {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_Font", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_Format {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_Format", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_FormatBackgroundColor {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_FormatBackgroundColor", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_FormatButtonDescription {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_FormatButtonDescription", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_FormatCells {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_FormatCells", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_FormatColor {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_FormatColor", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_FormatFontFamily {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_FormatFontFamily", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_FormatFontSize {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_FormatFontSize", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_FormatFontStyle {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_FormatFontStyle", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_FormatFontWeight {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_FormatFontWeight", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_FormatStrikethrough {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_FormatStrikethrough", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_FormatUnderline {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_FormatUnderline", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_FormulaDescription {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_FormulaDescription", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_FormulaTitle {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_FormulaTitle", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_GradedColorScale {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_GradedColorScale", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_GreaterOrEqual {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_GreaterOrEqual", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_GreaterThan {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_GreaterThan", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_IconDescription {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_IconDescription", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_IconDescriptionValueCondition {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_IconDescriptionValueCondition", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_IconSet {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_IconSet", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_IconSetRulesTitle {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_IconSetRulesTitle", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_IconSetStyle {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_IconSetStyle", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_IconSetValueType {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_IconSetValueType", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_IsEnabled {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_IsEnabled", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_LessOrEqual {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_LessOrEqual", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_LessThan {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_LessThan", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_Maximum {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_Maximum", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_MaxValue {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_MaxValue", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_Midpoint {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_Midpoint", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_Minimum {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_Minimum", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_MinMaxValueType {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_MinMaxValueType", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_MinValue {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_MinValue", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_NewButtonDescription {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_NewButtonDescription", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_NoBlanks {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_NoBlanks", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_NoFormatSet {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_NoFormatSet", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_NotBetween {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_NotBetween", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_NotEqualTo {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_NotEqualTo", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_NumberMode {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_NumberMode", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_Numeric {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_Numeric", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_PercentMode {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_PercentMode", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_Preview {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_Preview", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_ReverseButtonDescription {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_ReverseButtonDescription", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_ShowModeAll {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_ShowModeAll", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_ShowModeCurrent {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_ShowModeCurrent", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_ShowRulesFor {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_ShowRulesFor", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_SpecificText {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_SpecificText", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_Title {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_Title", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_Top {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_Top", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_TopBottomDescription {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_TopBottomDescription", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_TopBottomRangeDescription {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_TopBottomRangeDescription", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_TopBottomTitle {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_TopBottomTitle", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_Up {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_Up", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_ValueBasedDescription {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_ValueBasedDescription", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_ValueBasedExpression {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_ValueBasedExpression", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_ValueBasedStyle {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_ValueBasedStyle", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_ValueBasedTitle {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_ValueBasedTitle", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Manager_ValueBasedType {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Manager_ValueBasedType", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedColorScaleFormat_BlueWhiteRedColorScale {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedColorScaleFormat_BlueWhiteRedColorScale", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedColorScaleFormat_Description {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedColorScaleFormat_Description", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedColorScaleFormat_GreenWhiteColorScale {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedColorScaleFormat_GreenWhiteColorScale", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedColorScaleFormat_GreenWhiteRedColorScale {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedColorScaleFormat_GreenWhiteRedColorScale", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedColorScaleFormat_GreenYellowColorScale {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedColorScaleFormat_GreenYellowColorScale", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedColorScaleFormat_RedWhiteColorScale {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedColorScaleFormat_RedWhiteColorScale", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedColorScaleFormat_RedWhiteGreenColorScale {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedColorScaleFormat_RedWhiteGreenColorScale", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedColorScaleFormat_RedYellowGreenColorScale {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedColorScaleFormat_RedYellowGreenColorScale", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedColorScaleFormat_WhiteGreenColorScale {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedColorScaleFormat_WhiteGreenColorScale", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedColorScaleFormat_WhiteRedColorScale {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedColorScaleFormat_WhiteRedColorScale", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedColorScaleFormat_YellowGreenColorScale {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedColorScaleFormat_YellowGreenColorScale", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedDataBarFormat_BlueGradientDataBar {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedDataBarFormat_BlueGradientDataBar", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedDataBarFormat_BlueSolidDataBar {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedDataBarFormat_BlueSolidDataBar", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedDataBarFormat_Description {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedDataBarFormat_Description", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedDataBarFormat_GradientFillGroup {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedDataBarFormat_GradientFillGroup", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedDataBarFormat_GreenGradientDataBar {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedDataBarFormat_GreenGradientDataBar", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedDataBarFormat_GreenSolidDataBar {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedDataBarFormat_GreenSolidDataBar", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedDataBarFormat_LightBlueGradientDataBar {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedDataBarFormat_LightBlueGradientDataBar", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedDataBarFormat_LightBlueSolidDataBar {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedDataBarFormat_LightBlueSolidDataBar", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedDataBarFormat_OrangeGradientDataBar {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedDataBarFormat_OrangeGradientDataBar", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedDataBarFormat_OrangeSolidDataBar {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedDataBarFormat_OrangeSolidDataBar", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedDataBarFormat_PurpleGradientDataBar {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedDataBarFormat_PurpleGradientDataBar", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedDataBarFormat_PurpleSolidDataBar {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedDataBarFormat_PurpleSolidDataBar", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedDataBarFormat_RedGradientDataBar {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedDataBarFormat_RedGradientDataBar", resourceCulture);
            }
        }
    }
}
