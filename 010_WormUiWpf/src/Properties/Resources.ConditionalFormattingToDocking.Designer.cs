namespace Worm.Ui.Wpf.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class Resources {
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedDataBarFormat_RedSolidDataBar {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedDataBarFo" +
                        "rmat_RedSolidDataBar", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedDataBarFormat_SolidFillGroup {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedDataBarFo" +
                        "rmat_SolidFillGroup", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedFormat_BoldText {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedFormat_Bo" +
                        "ldText", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedFormat_GreenFillWithDarkGreenText {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedFormat_Gr" +
                        "eenFillWithDarkGreenText", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedFormat_GreenText {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedFormat_Gr" +
                        "eenText", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedFormat_ItalicText {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedFormat_It" +
                        "alicText", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedFormat_LightGreenFill {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedFormat_Li" +
                        "ghtGreenFill", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedFormat_LightRedFill {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedFormat_Li" +
                        "ghtRedFill", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedFormat_LightRedFillWithDarkRedText {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedFormat_Li" +
                        "ghtRedFillWithDarkRedText", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedFormat_RedText {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedFormat_Re" +
                        "dText", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedFormat_StrikethroughText {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedFormat_St" +
                        "rikethroughText", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedFormat_YellowFillWithDarkYellowText {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedFormat_Ye" +
                        "llowFillWithDarkYellowText", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_Arrows3ColoredIconSet {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_Arrows3ColoredIconSet", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_Arrows4ColoredIconSet {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_Arrows4ColoredIconSet", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_Arrows4GrayIconSet {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_Arrows4GrayIconSet", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_Arrows5ColoredIconSet {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_Arrows5ColoredIconSet", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_Arrows5GrayIconSet {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_Arrows5GrayIconSet", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_Boxes5IconSet {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_Boxes5IconSet", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_Description {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_Description", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_DirectionalGroup {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_DirectionalGroup", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_Flags3IconSet {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_Flags3IconSet", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_IndicatorsGroup {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_IndicatorsGroup", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_PositiveNegativeArrowsColoredIconSet {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_PositiveNegativeArrowsColoredIconSet", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_PositiveNegativeArrowsGrayIconSet {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_PositiveNegativeArrowsGrayIconSet", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_PositiveNegativeGroup {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_PositiveNegativeGroup", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_PositiveNegativeTrianglesIconSet {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_PositiveNegativeTrianglesIconSet", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_Quarters5IconSet {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_Quarters5IconSet", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_Ratings4IconSet {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_Ratings4IconSet", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_Ratings5IconSet {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_Ratings5IconSet", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_RatingsGroup {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_RatingsGroup", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_RedToBlackIconSet {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_RedToBlackIconSet", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_ShapesGroup {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_ShapesGroup", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_Signs3IconSet {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_Signs3IconSet", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_Stars3IconSet {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_Stars3IconSet", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_Symbols3CircledIconSet {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_Symbols3CircledIconSet", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_Symbols3UncircledIconSet {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_Symbols3UncircledIconSet", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_TrafficLights3RimmedIconSet {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_TrafficLights3RimmedIconSet", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_TrafficLights4IconSet {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_TrafficLights4IconSet", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_PredefinedIconSetFormat_Triangles3IconSet {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_PredefinedIconSetFo" +
                        "rmat_Triangles3IconSet", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_TextThatContainsDialog_Connector {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_TextThatContainsDia" +
                        "log_Connector", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_TextThatContainsDialog_Description {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_TextThatContainsDia" +
                        "log_Description", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_TextThatContainsDialog_Title {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_TextThatContainsDia" +
                        "log_Title", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Top10ItemsDialog_Connector {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Top10ItemsDialog_Co" +
                        "nnector", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Top10ItemsDialog_Description {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Top10ItemsDialog_De" +
                        "scription", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Top10ItemsDialog_Title {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Top10ItemsDialog_Ti" +
                        "tle", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Top10PercentDialog_Connector {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Top10PercentDialog_" +
                        "Connector", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Top10PercentDialog_Description {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Top10PercentDialog_" +
                        "Description", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_Top10PercentDialog_Title {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_Top10PercentDialog_" +
                        "Title", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_UniqueDuplicateDialog_Duplicate {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_UniqueDuplicateDialo" +
                        "g_Duplicate", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_ConditionalFormatting_UniqueDuplicateDialog_Title {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.ConditionalFormatting_UniqueDuplicateDialo" +
                        "g_Title", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting_ClearRules {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting_ClearRule" +
                        "s", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting_ClearRules_FromAllColumns {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting_ClearRule" +
                        "s_FromAllColumns", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting_ClearRules_FromCurrentColumns {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting_ClearRule" +
                        "s_FromCurrentColumns", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting_ColorScales {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting_ColorScal" +
                        "es", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting_DataBars {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting_DataBars", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting_HighlightCellsRules {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting_Highlight" +
                        "CellsRules", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting_HighlightCellsRules_ADateOccurring {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting_Highlight" +
                        "CellsRules_ADateOccurring", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting_HighlightCellsRules_Between {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting_Highlight" +
                        "CellsRules_Between", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting_HighlightCellsRules_CustomCondition {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting_Highlight" +
                        "CellsRules_CustomCondition", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting_HighlightCellsRules_EqualTo {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting_Highlight" +
                        "CellsRules_EqualTo", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting_HighlightCellsRules_GreaterThan {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting_Highlight" +
                        "CellsRules_GreaterThan", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting_HighlightCellsRules_LessThan {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting_Highlight" +
                        "CellsRules_LessThan", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting_HighlightCellsRules_TextThatContains {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting_Highlight" +
                        "CellsRules_TextThatContains", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting_HighlightCellsRules_UniqueDuplicate {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting_Highlight" +
                        "CellsRules_UniqueDuplicate", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting_IconSets {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting_IconSets" +
                        "", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting_ManageRules {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting_ManageRule" +
                        "s", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting_TopBottomRules {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting_TopBottomR" +
                        "ules", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting_TopBottomRules_AboveAverage {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting_TopBottomR" +
                        "ules_AboveAverage", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting_TopBottomRules_BelowAverage {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting_TopBottomR" +
                        "ules_BelowAverage", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting_TopBottomRules_Bottom10Items {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting_TopBottomR" +
                        "ules_Bottom10Items", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting_TopBottomRules_Bottom10Percent {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting_TopBottomR" +
                        "ules_Bottom10Percent", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting_TopBottomRules_Top10Items {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting_TopBottomR" +
                        "ules_Top10Items", resourceCulture);
            }
        }
        
        internal static string ConditionalFormattingStringId_MenuColumnConditionalFormatting_TopBottomRules_Top10Percent {
            get {
                return ResourceManager.GetString("ConditionalFormattingStringId.MenuColumnConditionalFormatting_TopBottomR" +
                        "ules_Top10Percent", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap copy {
            get {
                object obj = ResourceManager.GetObject("copy", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap copyToClipboard {
            get {
                object obj = ResourceManager.GetObject("copyToClipboard", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap createEvent {
            get {
                object obj = ResourceManager.GetObject("createEvent", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap crumbsDivider {
            get {
                object obj = ResourceManager.GetObject("crumbsDivider", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap database {
            get {
                object obj = ResourceManager.GetObject("database", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap database32 {
            get {
                object obj = ResourceManager.GetObject("database32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap dataSourceAdd {
            get {
                object obj = ResourceManager.GetObject("dataSourceAdd", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap dataSourceDel {
            get {
                object obj = ResourceManager.GetObject("dataSourceDel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap dataSourceEdit {
            get {
                object obj = ResourceManager.GetObject("dataSourceEdit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap dateTimePicker {
            get {
                object obj = ResourceManager.GetObject("dateTimePicker", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap dayView {
            get {
                object obj = ResourceManager.GetObject("dayView", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap dbexport {
            get {
                object obj = ResourceManager.GetObject("dbexport", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap dbimport {
            get {
                object obj = ResourceManager.GetObject("dbimport", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap defaultView {
            get {
                object obj = ResourceManager.GetObject("defaultView", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap del {
            get {
                object obj = ResourceManager.GetObject("del", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap delete {
            get {
                object obj = ResourceManager.GetObject("delete", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap delPosition {
            get {
                object obj = ResourceManager.GetObject("delPosition", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap delSelected {
            get {
                object obj = ResourceManager.GetObject("delSelected", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap delTab {
            get {
                object obj = ResourceManager.GetObject("delTab", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap dictionaryAdd {
            get {
                object obj = ResourceManager.GetObject("dictionaryAdd", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap dictionaryDel {
            get {
                object obj = ResourceManager.GetObject("dictionaryDel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap dictionaryItemAdd {
            get {
                object obj = ResourceManager.GetObject("dictionaryItemAdd", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap dictionaryItemDel {
            get {
                object obj = ResourceManager.GetObject("dictionaryItemDel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string DockingStringId_AutoHideOperations {
            get {
                return ResourceManager.GetString("DockingStringId.AutoHideOperations", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ButtonCreateLayoutItemDetails {
            get {
                return ResourceManager.GetString("DockingStringId.ButtonCreateLayoutItemDetails", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ButtonDoNothing {
            get {
                return ResourceManager.GetString("DockingStringId.ButtonDoNothing", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ButtonNewLayoutItemFormat {
            get {
                return ResourceManager.GetString("DockingStringId.ButtonNewLayoutItemFormat", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ButtonReplaceControl {
            get {
                return ResourceManager.GetString("DockingStringId.ButtonReplaceControl", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ButtonReplaceControlDetails {
            get {
                return ResourceManager.GetString("DockingStringId.ButtonReplaceControlDetails", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ButtonRestore {
            get {
                return ResourceManager.GetString("DockingStringId.ButtonRestore", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ButtonSave {
            get {
                return ResourceManager.GetString("DockingStringId.ButtonSave", resourceCulture);
            }
        }
        
        internal static string DockingStringId_CheckBoxAskNextTime {
            get {
                return ResourceManager.GetString("DockingStringId.CheckBoxAskNextTime", resourceCulture);
            }
        }
        
        internal static string DockingStringId_CheckBoxShowInvisibleItems {
            get {
                return ResourceManager.GetString("DockingStringId.CheckBoxShowInvisibleItems", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ClosedPanelsCategory {
            get {
                return ResourceManager.GetString("DockingStringId.ClosedPanelsCategory", resourceCulture);
            }
        }
        
        internal static string DockingStringId_CloseOperations {
            get {
                return ResourceManager.GetString("DockingStringId.CloseOperations", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ControlButtonAutoHide {
            get {
                return ResourceManager.GetString("DockingStringId.ControlButtonAutoHide", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ControlButtonClose {
            get {
                return ResourceManager.GetString("DockingStringId.ControlButtonClose", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ControlButtonCollapse {
            get {
                return ResourceManager.GetString("DockingStringId.ControlButtonCollapse", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ControlButtonExpand {
            get {
                return ResourceManager.GetString("DockingStringId.ControlButtonExpand", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ControlButtonHide {
            get {
                return ResourceManager.GetString("DockingStringId.ControlButtonHide", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ControlButtonMaximize {
            get {
                return ResourceManager.GetString("DockingStringId.ControlButtonMaximize", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ControlButtonMinimize {
            get {
                return ResourceManager.GetString("DockingStringId.ControlButtonMinimize", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ControlButtonRestore {
            get {
                return ResourceManager.GetString("DockingStringId.ControlButtonRestore", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ControlButtonScrollNext {
            get {
                return ResourceManager.GetString("DockingStringId.ControlButtonScrollNext", resourceCulture);
            }
        }
        
        internal static string DockingStringId_ControlButtonScrollPrev {
            get {
                return ResourceManager.GetString("DockingStringId.ControlButtonScrollPrev", resourceCulture);
            }
        }
        
        internal static string DockingStringId_DefaultEmptySpaceContent {
            get {
                return ResourceManager.GetString("DockingStringId.DefaultEmptySpaceContent", resourceCulture);
            }
        }
        
        internal static string DockingStringId_DefaultLabelContent {
            get {
                return ResourceManager.GetString("DockingStringId.DefaultLabelContent", resourceCulture);
            }
        }
        
        internal static string DockingStringId_DefaultSeparatorContent {
            get {
                return ResourceManager.GetString("DockingStringId.DefaultSeparatorContent", resourceCulture);
            }
        }
        
        internal static string DockingStringId_DefaultSplitterContent {
            get {
                return ResourceManager.GetString("DockingStringId.DefaultSplitterContent", resourceCulture);
            }
        }
        
        internal static string DockingStringId_DockingOperations {
            get {
                return ResourceManager.GetString("DockingStringId.DockingOperations", resourceCulture);
            }
        }
        
        internal static string DockingStringId_DocumentSelectorDocuments {
            get {
                return ResourceManager.GetString("DockingStringId.DocumentSelectorDocuments", resourceCulture);
            }
        }
        
        internal static string DockingStringId_DocumentSelectorPanels {
            get {
                return ResourceManager.GetString("DockingStringId.DocumentSelectorPanels", resourceCulture);
            }
        }
        
        internal static string DockingStringId_DTDocumentPanelCaption {
            get {
                return ResourceManager.GetString("DockingStringId.DTDocumentPanelCaption", resourceCulture);
            }
        }
        
        internal static string DockingStringId_DTEmptyGroupText {
            get {
                return ResourceManager.GetString("DockingStringId.DTEmptyGroupText", resourceCulture);
            }
        }
    }
}
