/*
 * Holds static caption tables for the field chooser. Each maps values of a DevExpress pivot enum
 * to Polish labels: row and column total locations, group intervals, summary display types,
 * summary types and allowed areas. Being static readonly, each dictionary is created once and
 * shared by every PivotFieldChooserControl.
 */
using System;
using System.Collections.Generic;
using DevExpress.Xpf.PivotGrid;

namespace Worm.Ui.Wpf.Controls
{
	public sealed partial class PivotFieldChooserControl
	{
        /// <summary>
        /// Covers all three row-total locations, including Tree, which the RowTotalsLocation setter
        /// treats specially.
        /// </summary>
        public static readonly Dictionary<FieldRowTotalsLocation, string> RowTotalsLocations =
            new Dictionary<FieldRowTotalsLocation, string>
            {
                {FieldRowTotalsLocation.Near, "U góry"},
                {FieldRowTotalsLocation.Far, "Na dole"},
                {FieldRowTotalsLocation.Tree, "W drzewie"}
            };

        public static readonly Dictionary<FieldColumnTotalsLocation, string> ColumnTotalsLocation =
            new Dictionary<FieldColumnTotalsLocation, string>
            {
                {FieldColumnTotalsLocation.Far, "Z prawej"},
                {FieldColumnTotalsLocation.Near, "Z lewej"}
            };
		
        /// <summary>
        /// Only Default and the date-based intervals listed here have captions; any other
        /// FieldGroupInterval is not a key.
        /// </summary>
        public static readonly Dictionary<FieldGroupInterval, string> FieldGroupIntervals =  
            new Dictionary<FieldGroupInterval, string>
	        {
                {FieldGroupInterval.Default, "Domyślny"},
                {FieldGroupInterval.Date, "Data"},
                {FieldGroupInterval.DateYear, "Rok"},
                {FieldGroupInterval.DateDay, "Dzień"},
                {FieldGroupInterval.DateDayOfWeek, "Dzień w tygodniu"},
                {FieldGroupInterval.DateDayOfYear, "Dzień w roku"},
                {FieldGroupInterval.DateMonth, "Miesiąc"},
                {FieldGroupInterval.DateQuarter, "Kwartał"},
                {FieldGroupInterval.DateWeekOfMonth, "Tydzień w miesiącu"},
                {FieldGroupInterval.DateWeekOfYear, "Tydzień w roku"},
	        };

        public static readonly Dictionary<FieldSummaryDisplayType, string> FieldSummaryDisplayTypes =
            new Dictionary<FieldSummaryDisplayType, string>
            {
                {FieldSummaryDisplayType.Default, "Domyślny"},
                {FieldSummaryDisplayType.PercentOfColumn, "Procent kolumny"},
                {FieldSummaryDisplayType.PercentOfRow, "Procent wiersza"},
                {FieldSummaryDisplayType.AbsoluteVariation, "Wariancja bezwzględna"}, 
                {FieldSummaryDisplayType.PercentVariation, "Wariancja procentowa"}
            };
        
    
        public static readonly Dictionary<FieldSummaryType, string>
            FieldSummaryTypes = new Dictionary<FieldSummaryType, string>
            {
                {FieldSummaryType.Average, "Średnia" },
                {FieldSummaryType.Max, "Wartość maksymalna"},
                {FieldSummaryType.Min, "Wartość minimalna"},
                {FieldSummaryType.Sum, "Suma"},
                {FieldSummaryType.Count,  "Licznik"},
                {FieldSummaryType.StdDev, "Odchylenie standardowe" },
                {FieldSummaryType.StdDevp, "Odchylenie standardowe suma"},
                {FieldSummaryType.Var, "Wariancja"},
                {FieldSummaryType.Varp, "Wariancja suma"},
            };

        /// <summary>
        /// Keys are single area flags, so a combined value such as DataArea|RowArea is not a key.
        /// FieldAreasConverter.Convert splits such a value into its member flags.
        /// </summary>
        public static readonly Dictionary<FieldAllowedAreas, string> FielsdAllowedAreas =
            new Dictionary<FieldAllowedAreas, string>
            {
                {FieldAllowedAreas.DataArea, "Danych"},
                {FieldAllowedAreas.ColumnArea, "Kolumn"},
                {FieldAllowedAreas.RowArea, "Wierszy"},
                {FieldAllowedAreas.FilterArea, "Filtrów"}
            };
    }
}
