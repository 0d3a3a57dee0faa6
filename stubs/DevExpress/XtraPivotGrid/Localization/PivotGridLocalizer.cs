// Stand-in for DevExpress PivotGrid localization (commercial, not served): only the members this project uses.
// The string ids are the ones this project's resources translate.
using DevExpress.Utils.Localization;

namespace DevExpress.XtraPivotGrid.Localization
{
	public enum PivotGridStringId
	{
		PrintDesignerDataHeaders, PrintDesignerFilterHeaders, PrintDesignerHeadersOnEveryPage, PrintDesignerHorizontalLines,
		PrintDesignerMergeColumnFieldValues, PrintDesignerMergeRowFieldValues, PrintDesignerPageBehavior, PrintDesignerPageOptions, PrintDesignerRowHeaders,
		PrintDesignerUnusedFilterFields, PrintDesignerUsePrintAppearance, PrintDesignerVerticalLines, RowArea, RowHeadersCustomization, SearchBoxText,
		StatusBad, StatusGood, StatusNeutral, SummaryAverage, SummaryCount, SummaryCustom, SummaryFilterApplyToSpecificLevel, SummaryFilterClearButton,
		SummaryFilterColumnField, SummaryFilterLabelValues, SummaryFilterLegendHidden, SummaryFilterLegendVisible, SummaryFilterMaxValueCount,
		SummaryFilterMaxVisibleCount, SummaryFilterRangeFrom, SummaryFilterRangeTo, SummaryFilterRowField, SummaryMax, SummaryMin, SummaryStdDev,
		SummaryStdDevp, SummarySum, SummaryVar, SummaryVarp, TopValueOthersRow, Total, TotalFormat, TotalFormatAverage, TotalFormatCount, TotalFormatCustom,
		TotalFormatMax, TotalFormatMin, TotalFormatStdDev, TotalFormatStdDevp, TotalFormatSum, TotalFormatVar, TotalFormatVarp, TrendGoingDown,
		TrendGoingUp, TrendNoChange, ValueError
	}

	public class PivotGridLocalizer : XtraLocalizer<PivotGridStringId> { }
}
