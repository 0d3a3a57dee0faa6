// Stand-in for DevExpress Gauges (commercial, not served): only the members this project uses.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Utils;

namespace DevExpress.Xpf.Gauges
{
	public enum ArcScaleLayoutMode { Auto, Circle, Ellipse, HalfTop, QuarterTopLeft, QuarterTopRight, ThreeQuarters, Wide }
	public enum RangeValueType { Absolute, Percent }

	public struct RangeValue
	{
		public RangeValue(double value, RangeValueType type) { Value = value; RangeValueType = type; }
		public double Value { get; }
		public RangeValueType RangeValueType { get; }
	}

	public abstract class GaugeModelBase : DependencyObject { }
	public abstract class CircularGaugeModel : GaugeModelBase { }
	public abstract class LinearGaugeModel : GaugeModelBase { }
	public class CircularDefaultModel : CircularGaugeModel { }
	public class CircularClassicModel : CircularGaugeModel { }
	public class CircularCleanWhiteModel : CircularGaugeModel { }
	public class CircularCosmicModel : CircularGaugeModel { }
	public class CircularIStyleModel : CircularGaugeModel { }
	public class CircularMagicLightModel : CircularGaugeModel { }
	public class CircularProgressiveModel : CircularGaugeModel { }
	public class CircularSmartModel : CircularGaugeModel { }
	public class CircularYellowSubmarineModel : CircularGaugeModel { }
	public class LinearDefaultModel : LinearGaugeModel { }
	public class LinearClassicModel : LinearGaugeModel { }
	public class LinearCleanWhiteModel : LinearGaugeModel { }
	public class LinearCosmicModel : LinearGaugeModel { }
	public class LinearIStyleModel : LinearGaugeModel { }
	public class LinearMagicLightModel : LinearGaugeModel { }
	public class LinearProgressiveModel : LinearGaugeModel { }
	public class LinearSmartModel : LinearGaugeModel { }
	public class LinearYellowSubmarineModel : LinearGaugeModel { }

	public class Slider : ValueIndicatorBase { }

	/// <summary>
	/// These gauge controls draw no scales, needles, ranges or layers in this stub; the values and
	/// collections are only stored, while DevExpress renders them.
	/// </summary>
	public abstract class AnalogGaugeControl : Control
	{
		public bool EnableAnimation { get; set; }
	}

	public class CircularGaugeControl : AnalogGaugeControl
	{
		public CircularGaugeModel Model { get; set; }
		public CircularGaugeModel ActualModel => Model ?? new CircularDefaultModel();
		public ObservableCollection<ArcScale> Scales { get; } = new ObservableCollection<ArcScale>();
	}

	public class LinearGaugeControl : AnalogGaugeControl
	{
		public LinearGaugeModel Model { get; set; }
		public LinearGaugeModel ActualModel => Model ?? new LinearDefaultModel();
		public ObservableCollection<LinearScale> Scales { get; } = new ObservableCollection<LinearScale>();
	}

	public class IndicatorAnimation : DependencyObject
	{
		public bool Enable { get; set; } = true;
	}

	public class ScaleLabelOptions : DependencyObject
	{
		public string FormatString { get; set; }
		public double Multiplier { get; set; } = 1;
		public double Offset { get; set; }
	}

	public class ArcScaleLabelOptions : ScaleLabelOptions { }
	public class LinearScaleLabelOptions : ScaleLabelOptions { }

	public class ScaleCustomLabel : ContentControl
	{
		public double Offset { get; set; }
		public int ZIndex { get; set; }
	}

	public class ScaleCustomLabelCollection : ObservableCollection<ScaleCustomLabel> { }

	public class ValueIndicatorBase : DependencyObject
	{
		/// <summary>
		/// Value is a plain property here, so a XAML binding that targets it fails. DevExpress
		/// registers it as a dependency property.
		/// </summary>
		public double Value { get; set; }
		public bool Visible { get; set; } = true;
		public IndicatorAnimation Animation { get; set; }
	}

	public class ArcScaleNeedle : ValueIndicatorBase { }
	public class LinearScaleLevelBar : ValueIndicatorBase { }

	public class ArcScaleRangeBarOptions : DependencyObject
	{
		public double Thickness { get; set; }
		public double Offset { get; set; }
		public int ZIndex { get; set; }
	}

	public class DefaultArcScaleRangeBarPresentation : DependencyObject
	{
		public Brush Fill { get; set; }
	}

	public class ArcScaleRangeBar : ValueIndicatorBase
	{
		public double AnchorValue { get; set; }
		public DefaultArcScaleRangeBarPresentation Presentation { get; set; }
		public ArcScaleRangeBarOptions Options { get; set; }
	}

	public class RangeBase : DependencyObject
	{
		public RangeValue StartValue { get; set; }
		public RangeValue EndValue { get; set; }
	}

	public class ArcScaleRange : RangeBase { }
	public class LinearScaleRange : RangeBase { }

	public abstract class PredefinedArcScaleLayerPresentation : DependencyObject
	{
		public abstract Brush Fill { get; }
	}

	public class DefaultArcScaleLayerPresentation : PredefinedArcScaleLayerPresentation
	{
		public override Brush Fill => Brushes.WhiteSmoke;
	}

	public abstract class PredefinedLinearScaleLayerPresentation : DependencyObject
	{
		public abstract Brush Fill { get; }
	}

	public class DefaultLinearScaleLayerPresentation : PredefinedLinearScaleLayerPresentation
	{
		public override Brush Fill => Brushes.WhiteSmoke;
	}

	public class ArcScaleLayer : DependencyObject
	{
		public PredefinedArcScaleLayerPresentation Presentation { get; set; }
		PredefinedArcScaleLayerPresentation ActualPresentation => Presentation ?? new DefaultArcScaleLayerPresentation();
	}

	public class LinearScaleLayer : DependencyObject
	{
		public PredefinedLinearScaleLayerPresentation Presentation { get; set; }
		PredefinedLinearScaleLayerPresentation ActualPresentation => Presentation ?? new DefaultLinearScaleLayerPresentation();
	}

	public class Scale : DependencyObject
	{
		public double StartValue { get; set; }
		public double EndValue { get; set; } = 100;
		public int MajorIntervalCount { get; set; } = 10;
		public int MinorIntervalCount { get; set; } = 5;
		public DefaultBoolean ShowLabels { get; set; }
		public DefaultBoolean ShowMajorTickmarks { get; set; }
		public DefaultBoolean ShowMinorTickmarks { get; set; }
		public ScaleCustomLabelCollection CustomLabels { get; } = new ScaleCustomLabelCollection();
	}

	public class ArcScale : Scale
	{
		public double StartAngle { get; set; } = -240;
		public double EndAngle { get; set; } = 60;
		public ArcScaleLayoutMode LayoutMode { get; set; }
		public DefaultBoolean ShowSpindleCap { get; set; }
		public ArcScaleLabelOptions LabelOptions { get; set; }
		public ObservableCollection<ArcScaleNeedle> Needles { get; } = new ObservableCollection<ArcScaleNeedle>();
		public ObservableCollection<ArcScaleRange> Ranges { get; } = new ObservableCollection<ArcScaleRange>();
		public ObservableCollection<ArcScaleRangeBar> RangeBars { get; } = new ObservableCollection<ArcScaleRangeBar>();
		public ObservableCollection<ArcScaleLayer> Layers { get; } = new ObservableCollection<ArcScaleLayer>();
	}

	public class LinearScale : Scale
	{
		public LinearScaleLabelOptions LabelOptions { get; set; }
		public ObservableCollection<LinearScaleLevelBar> LevelBars { get; } = new ObservableCollection<LinearScaleLevelBar>();
		public ObservableCollection<LinearScaleRange> Ranges { get; } = new ObservableCollection<LinearScaleRange>();
		public ObservableCollection<LinearScaleLayer> Layers { get; } = new ObservableCollection<LinearScaleLayer>();
	}
}
