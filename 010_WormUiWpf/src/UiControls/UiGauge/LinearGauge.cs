/*
 * Shows a DevExpress linear gauge over a single scale built in the constructor, with three equal
 * percent bands, one level bar for the current value, one layer and one large custom label. Every
 * later setter and query goes through Gauge.Scales.First(), so they all act on that one scale and
 * rely on the constructor having added it. The constructor assigns BaseGauge before formatting the
 * labels, because the Gauge property is just a cast of BaseGauge.
 */
using DevExpress.Xpf.Gauges;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Worm.Ui.Core.UiElements;

namespace Worm.Ui.Wpf.UiControls.UiGauge
{
    internal class LinearGauge : GaugeBase, IGauge
    {
        #region Properties
        public DevExpress.Xpf.Gauges.LinearGaugeControl Gauge
        {  get { return (DevExpress.Xpf.Gauges.LinearGaugeControl)BaseGauge;  } }
        #endregion

        #region Constructor
        public LinearGauge(UiGaugeAnalog template, object dataContext, double min, double max, double curr)
        {
            LinearGaugeControl gauge = UiControlCore.CreateUiControl<DevExpress.Xpf.Gauges.LinearGaugeControl>(template, dataContext);
            ShowPercent = template.ShowPercent;

            // Six major and five minor intervals split the min..max span; the span itself can be
            // changed later through SetMinValue and SetMaxValue.
            LinearScale scale = new LinearScale()
            {
                StartValue = min,
                EndValue = max,
                MajorIntervalCount = 6,
                MinorIntervalCount = 5,
                LabelOptions = new LinearScaleLabelOptions()
            };

            // Range bounds are percentages of the scale span rather than values, so the bands
            // follow min and max. With min 0 and max 300 the bands cover 0–99, 99–201 and 201–300.
            scale.Ranges.Add(new LinearScaleRange()
            {
                StartValue = new RangeValue(0, RangeValueType.Percent),
                EndValue = new RangeValue(33, RangeValueType.Percent),
            });

            scale.Ranges.Add(new LinearScaleRange()
            {
                StartValue = new RangeValue(33, RangeValueType.Percent),
                EndValue = new RangeValue(67, RangeValueType.Percent),
            });

            scale.Ranges.Add(new LinearScaleRange()
            {
                StartValue = new RangeValue(67, RangeValueType.Percent),
                EndValue = new RangeValue(100, RangeValueType.Percent),
            });

            // The only level bar; SetCurrentValue and SetCustomLaberValue both read or write it as
            // LevelBars.First().
            scale.LevelBars.Add(new LinearScaleLevelBar() { Value = curr });

            scale.Layers.Add(new LinearScaleLayer());

            // Shows the current value in large text; the negative margin pulls it up and left, and
            // ZIndex 200 draws it above the other scale elements.
            scale.CustomLabels.Add(new ScaleCustomLabel()
            {
                Content = curr,
                Margin = new Thickness(-16, -26, 0, 0),
                FontSize = 24,
                ZIndex = 200,
                Offset = 30
            });

            gauge.Scales.Add(scale);
            gauge.EnableAnimation = true;

            // Must come before the two calls below, since both reach the scale through the Gauge
            // property, which casts BaseGauge.
            BaseGauge = gauge;

            SetLabelFormat();
            SetCustomLaberValue();
        }
        #endregion

        #region Methods
        public void SetMinValue(double min)
        {
            Gauge.Scales.First().StartValue = min;
        }

        public void SetMaxValue(double max)
        {
            Gauge.Scales.First().EndValue = max;
        }

        public void SetCurrentValue(double curr)
        {
            Gauge.Scales.First().LevelBars.First().Value = curr;

        }

        /// <summary>
        /// Hands the scale's label options and end value to the base overload; call it again after
        /// SetMaxValue so the formatting uses the new end value.
        /// </summary>
        public void SetLabelFormat()
        {
            LinearScale scale = Gauge.Scales.First();
            SetLabelFormat(scale.LabelOptions, scale.EndValue);
        }

        /// <summary>
        /// Passes the custom labels, the level bar value and the scale end value to the base
        /// overload.
        /// </summary>
        public void SetCustomLaberValue()
        {
            LinearScale scale = Gauge.Scales.First();
            SetCustomLaberValue(scale.CustomLabels, scale.LevelBars.First().Value, scale.EndValue);
        }

        public void SetCustomLaberColor(Brush color)
        {
            Gauge.Scales.First().CustomLabels.First().Foreground = color;
        }

        /// <summary>
        /// Maps each GaugeModel member to its linear DevExpress model; any value without a case,
        /// including one cast from an integer, gets LinearDefaultModel.
        /// </summary>
        public void SetModel(GaugeModel model)
        {
            switch (model)
            {
                case GaugeModel.YellowSubmarine:
                    Gauge.Model = new LinearYellowSubmarineModel();
                    break;
                case GaugeModel.Smart:
                    Gauge.Model = new LinearSmartModel();
                    break;
                case GaugeModel.Cosmic:
                    Gauge.Model = new LinearCosmicModel();
                    break;
                case GaugeModel.CleanWhite:
                    Gauge.Model = new LinearCleanWhiteModel();
                    break;
                case GaugeModel.Classic:
                    Gauge.Model = new LinearClassicModel();
                    break;
                case GaugeModel.IStyle:
                    Gauge.Model = new LinearIStyleModel();
                    break;
                case GaugeModel.Progressive:
                    Gauge.Model = new LinearProgressiveModel();
                    break;
                case GaugeModel.MagicLight:
                    Gauge.Model = new LinearMagicLightModel();
                    break;
                default:
                    Gauge.Model = new LinearDefaultModel();
                    break;
            }
        }

        /// <summary>
        /// Uses ActualModel rather than Model, with the "Linear" prefix, for the base lookup.
        /// </summary>
        public GaugeModel GetModel()
        {
            return GetModel(Gauge.ActualModel, "Linear");
        }

        /// <summary>
        /// Reads the fill of the layer's non-public ActualPresentation property through reflection.
        /// It takes the first gradient stop's colour, or else the solid colour, and applies the
        /// Rec. 709 luminance weights to its linear ScRGB channels. A sum below 0.5 counts as dark,
        /// so pure red (0.2126) is dark. A null fill returns false.
        /// </summary>
        public bool IsDarkBackground()
        {
            LinearScaleLayer scaleLayer = Gauge.Scales.First().Layers.First();
            Brush brush = ((PredefinedLinearScaleLayerPresentation)typeof(LinearScaleLayer)
                .GetProperty("ActualPresentation", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(scaleLayer, null)).Fill;
            if (brush != null)
            {
                Color color = brush is GradientBrush ? ((GradientBrush)brush).GradientStops.First().Color : ((SolidColorBrush)brush).Color;
                return 0.2126 * color.ScR + 0.7152 * color.ScG + 0.0722 * color.ScB < 0.5;
            }

            return false;
        }
        #endregion
    }
}
