using System;
using System.Collections.Generic;
using DevExpress.Xpf.Charts;

namespace Worm.Ui.Wpf.CustomEditors
{
    /// <summary>The chart kinds a pivot chart can show and the diagram each needs.</summary>
    public static class ChartFactory
    {
        public class SeriesTypeInfo
        {
            public SeriesTypeInfo(string displayText, bool isPie)
            {
                DisplayText = displayText;
                IsPie = isPie;
            }

            public string DisplayText { get; }
            public bool IsPie { get; }
        }

        public static Dictionary<Type, SeriesTypeInfo> SeriesTypes { get; } = new Dictionary<Type, SeriesTypeInfo>
        {
            { typeof(BarSideBySideSeries2D), new SeriesTypeInfo("Słupkowy", false) },
            { typeof(LineSeries2D), new SeriesTypeInfo("Liniowy", false) },
            { typeof(AreaSeries2D), new SeriesTypeInfo("Warstwowy", false) },
            { typeof(PieSeries2D), new SeriesTypeInfo("Kołowy", true) }
        };

        public static Type DefaultSeriesType => typeof(BarSideBySideSeries2D);

        /// <summary>A pie diagram for pie series, an XY diagram otherwise; the series is the template of the bound data.</summary>
        public static Diagram GenerateDiagram(Type seriesType, bool showPointLabels)
        {
            if (seriesType == null || !SeriesTypes.ContainsKey(seriesType))
                seriesType = DefaultSeriesType;
            Diagram diagram = SeriesTypes[seriesType].IsPie ? (Diagram)new SimpleDiagram2D() : new XYDiagram2D();
            var series = (Series)Activator.CreateInstance(seriesType);
            series.LabelsVisibility = showPointLabels;
            diagram.SeriesTemplate = series;
            return diagram;
        }

        /// <summary>A pie shows its labels and a legend whose items can switch points off.</summary>
        public static void ConfigurePie(ChartControl chart)
        {
            chart.Legend = chart.Legend ?? new Legend();
            chart.Legend.MarkerMode = LegendMarkerMode.CheckBoxAndMarker;
            foreach (var series in chart.Diagram.Series)
                series.LabelsVisibility = true;
        }
    }
}
