// Stand-in for DevExpress Charts (commercial, not served): only the members this project uses.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Charts
{
	public enum LegendMarkerMode { Marker, CheckBox, CheckBoxAndMarker, None }

	public class ChartControl : Control
	{
		public static readonly DependencyProperty DataSourceProperty = Dp.Reg<ChartControl>("DataSource", typeof(object), (d, e) => ((ChartControl)d).RaiseEvent(new RoutedEventArgs(BoundDataChangedEvent, d)));
		public static readonly RoutedEvent BoundDataChangedEvent = EventManager.RegisterRoutedEvent("BoundDataChanged", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(ChartControl));

		public object DataSource { get => GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
		public Diagram Diagram { get; set; }
		public Legend Legend { get; set; }

		public event RoutedEventHandler BoundDataChanged { add => AddHandler(BoundDataChangedEvent, value); remove => RemoveHandler(BoundDataChangedEvent, value); }
		/// <summary>
		/// Nothing in this stub raises this event, whereas DevExpress raises it as the chart draws
		/// its series points.
		/// </summary>
		public event CustomDrawSeriesPointEventHandler CustomDrawSeriesPoint;
	}

	public class Legend : Control
	{
		public LegendMarkerMode MarkerMode { get; set; }
		public bool ReverseItems { get; set; }
	}

	public class SeriesLabel : DependencyObject
	{
		public bool Visible { get; set; }
	}

	public class Series : DependencyObject
	{
		public bool LabelsVisibility { get => Label.Visible; set => Label.Visible = value; }
		public SeriesLabel Label { get; } = new SeriesLabel();
		public object Item { get; set; }
	}

	public class BarSideBySideSeries2D : Series { }
	public class LineSeries2D : Series { }
	public class AreaSeries2D : Series { }
	public class PieSeries2D : Series { }

	public class Diagram : Control
	{
		public Series SeriesTemplate { get; set; } = new Series();
		public ObservableCollection<Series> Series { get; } = new ObservableCollection<Series>();
	}

	public class SimpleDiagram2D : Diagram { }
	public class SimpleDiagram3D : Diagram { }

	public class XYDiagram2D : Diagram
	{
		public AxisY2D AxisY { get; set; } = new AxisY2D();
	}

	public class Range : DependencyObject { }

	public class AxisY2D : DependencyObject
	{
		public static readonly DependencyProperty AlwaysShowZeroLevelProperty = Dp.Att<AxisY2D>("AlwaysShowZeroLevel", typeof(bool));

		public Range ActualVisualRange { get; } = new Range();

		public static bool GetAlwaysShowZeroLevel(Range range) => (bool)range.GetValue(AlwaysShowZeroLevelProperty);
		public static void SetAlwaysShowZeroLevel(Range range, bool value) => range.SetValue(AlwaysShowZeroLevelProperty, value);
	}

	public delegate void CustomDrawSeriesPointEventHandler(object sender, CustomDrawSeriesPointEventArgs e);

	public class CustomDrawSeriesPointEventArgs : RoutedEventArgs
	{
		public CustomDrawSeriesPointEventArgs(Series series, string labelText) { Series = series; LabelText = labelText; }
		public Series Series { get; }
		public string LabelText { get; set; }
	}
}
