/*
 * Builds and drives a DevExpress circular gauge. The constructor picks one of two arc scale builds
 * from the template's shape and adds it to the control. It then wires mouse hover so the needle
 * moves to the minimum on enter and back to the current value on leave. Later setters and queries
 * all reach that scale through Scales.First(), so they depend on the constructor having assigned
 * BaseGauge. The normal build has a needle, three bands, a layer and one custom label; the Ring
 * build fills a gradient range bar over a grey track and hides its needle. Label text and tick
 * formatting come from GaugeBase.
 */
using DevExpress.Xpf.Gauges;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Worm.Ui.Core.UiElements;

namespace Worm.Ui.Wpf.UiControls.UiGauge
{
    internal class CircularGauge : GaugeBase, IGauge
    {
        /// <summary>
        /// Casts the base control back to its circular type. This is valid only after the
        /// constructor assigns BaseGauge, because before that the base getter creates a linear
        /// control and this cast would throw.
        /// </summary>
        CircularGaugeControl Gauge => (CircularGaugeControl)BaseGauge;
        public CircularGaugeType CircularGaugeType { get; set; }
        /// <summary>
        /// Last value passed in, restored to the needle when the pointer leaves the gauge.
        /// </summary>
        public double CurrentValue { get; set; }
        /// <summary>
        /// Needle position used while the pointer is over the gauge; SetMinValue keeps it in step
        /// with the scale start.
        /// </summary>
        public double MinimumValue { get; set; }

        public CircularGauge(UiGaugeAnalog template, object dataContext, double min, double max, double curr)
        {
            var circularGauge = UiControlCore.CreateUiControl<CircularGaugeControl>(template, dataContext);

            MinimumValue = min;
            CurrentValue = curr;
            ShowPercent = template.ShowPercent;
            CircularGaugeType = template.CircularGaugeType;

            ArcScale mainArc;
            // HalfUp and any unmatched shape both get a top semicircle, and Full lets the scale
            // lay itself out. Ring also passes Auto, but the colour path ignores the layout
            // argument and uses Ellipse.
            switch (CircularGaugeType)
            {
                case CircularGaugeType.HalfUp:
                    mainArc = SetArcScale(min, max, curr, ArcScaleLayoutMode.HalfTop);
                    break;
                case CircularGaugeType.Full:
                    mainArc = SetArcScale(min, max, curr, ArcScaleLayoutMode.Auto);
                    break;
                case CircularGaugeType.Ring:
                    mainArc = SetArcScale(min, max, curr, ArcScaleLayoutMode.Auto, colorCircle: true);
                    break;
                default:
                    mainArc = SetArcScale(min, max, curr, ArcScaleLayoutMode.HalfTop);
                    break;
            }

            circularGauge.Scales.Add(mainArc);
            circularGauge.EnableAnimation = true;

            // Hovering sets the needle to MinimumValue and leaving sets it back to CurrentValue;
            // on a Ring scale the needle is hidden, so only its stored value changes.
            circularGauge.MouseEnter += (sender, args) =>
            {
                circularGauge.Scales.First().Needles.First().Value = MinimumValue;
            };

            circularGauge.MouseLeave += (sender, args) =>
            {
                circularGauge.Scales.First().Needles.First().Value = CurrentValue;
            };

            // Must come before the two label calls below, which reach the scale through Gauge;
            // read any earlier, BaseGauge would lazily create a linear control and the cast would
            // throw.
            BaseGauge = circularGauge;

            // The custom label's raw number, placed at build time, is replaced here by formatted
            // text that follows ShowPercent and the scale end.
            SetLabelFormat();
            SetCustomLaberValue();
        }

        private ArcScale SetArcScale(double min,
            double max,
            double curr,
            ArcScaleLayoutMode layoutMode = ArcScaleLayoutMode.HalfTop,
            bool colorCircle = false)
        {

            // The colour path takes no layout mode and always builds a full ellipse.
            return colorCircle == false ? SetNormalScale(min, max, curr, layoutMode) : SetColorScale(min, max, curr);
        }

        private ArcScale SetNormalScale(double min, double max, double curr, ArcScaleLayoutMode layoutMode)
        {
            // Six major intervals with five minor steps each divide the span; for 0 to 120, majors
            // fall every 20 and minors every 4.
            var arcGauge = new ArcScale
            {
                StartValue = min,
                EndValue = max,
                MajorIntervalCount = 6,
                MinorIntervalCount = 5,
                LabelOptions = new ArcScaleLabelOptions {Offset = -57},
                LayoutMode = layoutMode,
                ShowLabels = DevExpress.Utils.DefaultBoolean.True
            };

            arcGauge.Needles.Add(new ArcScaleNeedle { Value = curr });

            // The three bands are set in percent of the span, so they follow StartValue and
            // EndValue; for 0 to 300 they cover 0 to 99, 99 to 201 and 201 to 300.
            arcGauge.Ranges.Add(new ArcScaleRange
            {
                StartValue = new RangeValue(0, RangeValueType.Percent),
                EndValue = new RangeValue(33, RangeValueType.Percent),
            });

            arcGauge.Ranges.Add(new ArcScaleRange
            {
                StartValue = new RangeValue(33, RangeValueType.Percent),
                EndValue = new RangeValue(67, RangeValueType.Percent),
            });

            arcGauge.Ranges.Add(new ArcScaleRange
            {
                StartValue = new RangeValue(67, RangeValueType.Percent),
                EndValue = new RangeValue(100, RangeValueType.Percent),
            });

            // IsDarkBackground reads this layer with Layers.First(), so every normal scale needs
            // it.
            arcGauge.Layers.Add(new ArcScaleLayer());

            // This is the single custom label that SetSemiCircleProperties, SetCustomLaberValue
            // and SetCustomLaberColor reach through CustomLabels.First().
            arcGauge.CustomLabels.Add(new ScaleCustomLabel
            {
                Content = curr,
                Offset = -180,
                Margin = new Thickness(-22, 45, 0, 0),
                FontSize = 22,
                ZIndex = 200,
            });

            return SetSemiCircleProperties(arcGauge);
        }

        private static ArcScale SetSemiCircleProperties(ArcScale arcGauge)
        {
            // Full-circle scales keep their default angles and label margin.
            if (arcGauge.LayoutMode != ArcScaleLayoutMode.HalfTop)
                return arcGauge;

            // Angles from -180 to 0 draw only the upper half, and the value label's top margin
            // changes from 45 to -60, shifting it upward.
            arcGauge.StartAngle = -180;
            arcGauge.EndAngle = 0;
            arcGauge.CustomLabels.First().Margin = new Thickness(-22, -60, 0, 0);

            return arcGauge;
        }

        private static ArcScale SetColorScale(double min,
            double max,
            double curr)
        {
            // A horizontal gradient runs from GreenYellow at the right edge to Red at the left,
            // since StartPoint is (1,0) and EndPoint (0,0).
            var linearGradientBrush = new LinearGradientBrush();
            linearGradientBrush.GradientStops.Add(new GradientStop(Colors.GreenYellow, 0));
            linearGradientBrush.GradientStops.Add(new GradientStop(Colors.Red, 1));
            linearGradientBrush.StartPoint = new Point(1, 0);
            linearGradientBrush.EndPoint = new Point(0, 0);

            // Angles from -270 to 90 give a full 360-degree sweep, and labels, tickmarks and the
            // spindle cap are hidden. The needle exists but is invisible, which keeps
            // Needles.First() in the hover handlers and SetCustomLaberValue from throwing on an
            // empty collection.
            var arcGauge = new ArcScale
            {
                StartValue = min,
                EndValue = max,
                StartAngle = -270,
                EndAngle = 90,
                LayoutMode = ArcScaleLayoutMode.Ellipse,
                ShowLabels = DevExpress.Utils.DefaultBoolean.False,
                ShowMajorTickmarks = DevExpress.Utils.DefaultBoolean.False,
                ShowMinorTickmarks = DevExpress.Utils.DefaultBoolean.False,
                ShowSpindleCap = DevExpress.Utils.DefaultBoolean.False,
                CustomLabels =
                {
                    new ScaleCustomLabel
                    {
                        FontSize = 48,
                        Margin = new Thickness(-36, -30, 0, 0),
                        Offset = -180,
                        Content = curr,
                        Foreground = Brushes.AliceBlue,
                        ZIndex = 200,
                    },
                },
                LabelOptions = new ArcScaleLabelOptions(),
                Needles = { new ArcScaleNeedle { Value = curr ,Visible = false} },
                RangeBars =
                {
                    new ArcScaleRangeBar
                    {
                        // The first bar draws the gradient from min to the current value and is
                        // the one SetCurrentValue moves. The second, drawn beneath without
                        // animation, is the grey track from 0 to at least 100; max 80 still gives
                        // a track ending at 100 until CorrectRangeBar trims it.
                        Presentation = new DefaultArcScaleRangeBarPresentation {Fill = linearGradientBrush},
                        AnchorValue = min,
                        Value = curr,
                        Options = new ArcScaleRangeBarOptions {Thickness = 60,Offset = -40 },
                    },
                    new ArcScaleRangeBar
                    {
                        Presentation = new DefaultArcScaleRangeBarPresentation
                        {
                            Fill = new SolidColorBrush(Color.FromRgb(52,52,52)),
                        },
                        AnchorValue = 0,
                        Value = Math.Max(100, max),
                        Options = new ArcScaleRangeBarOptions {Thickness = 60,Offset = -40, ZIndex = 0 },
                        Animation = new IndicatorAnimation{Enable = false},
                    }
                }
            };

            return arcGauge;
        }

        /// <summary>
        /// Also updates MinimumValue so the hover handler moves the needle to the new start.
        /// </summary>
        public void SetMinValue(double min) 
        {
            MinimumValue = min;
            Gauge.Scales.First().StartValue = min;
        }
        
        /// <summary>
        /// Percent tick labels and percent text were computed from the old end. Call SetLabelFormat
        /// and SetCustomLaberValue again to match, and on a Ring call CorrectRangeBar to move the
        /// track end.
        /// </summary>
        public void SetMaxValue(double max) 
        {
            Gauge.Scales.First().EndValue = max;
        }

        /// <summary>
        /// The Any() guards let one setter serve both builds: the normal scale has a needle but no
        /// range bars, while the Ring has both. The custom label text is not refreshed here.
        /// </summary>
        public void SetCurrentValue(double curr)
        {
            CurrentValue = curr;
            if (Gauge.Scales.First().Needles.Any())
                Gauge.Scales.First().Needles.First().Value = curr;

            if (Gauge.Scales.First().RangeBars.Any())
                Gauge.Scales.First().RangeBars.First().Value = curr;
        }

        /// <summary>
        /// Applies the GaugeBase format to the first scale's tick labels using its current
        /// EndValue.
        /// </summary>
        public void SetLabelFormat()
        {
            var firstScale = Gauge.Scales.First();

            SetLabelFormat(firstScale.LabelOptions,
                firstScale.EndValue);
        }

        /// <summary>
        /// The text comes from the needle's value rather than CurrentValue, so if called during
        /// hover it shows the minimum.
        /// </summary>
        public void SetCustomLaberValue()
        {
            var firstScale = Gauge.Scales.First();

            SetCustomLaberValue(firstScale.CustomLabels,
                firstScale.Needles.First().Value,
                firstScale.EndValue);
        }

        public void SetCustomLaberColor(System.Windows.Media.Brush color)
        {
            Gauge.Scales.First().CustomLabels.First().Foreground = color;
        }

        /// <summary>
        /// Indexes the second range bar, which only the Ring build has, and sets the grey track's
        /// end to EndValue, e.g. from 100 down to 80.
        /// </summary>
        public void CorrectRangeBar() 
        {
            Gauge.Scales.First().RangeBars[1].Value = Gauge.Scales.First().EndValue;
        }

        #region Model

        public void SetModel(GaugeModel model)
        {
            // Each named case installs the matching DevExpress circular model; any other value
            // gets the default model.
            switch (model)
            {
                case GaugeModel.YellowSubmarine:
                    Gauge.Model = new CircularYellowSubmarineModel();
                    break;
                case GaugeModel.Smart:
                    Gauge.Model = new CircularSmartModel();
                    break;
                case GaugeModel.Cosmic:
                    Gauge.Model = new CircularCosmicModel();
                    break;
                case GaugeModel.CleanWhite:
                    Gauge.Model = new CircularCleanWhiteModel();
                    break;
                case GaugeModel.Classic:
                    Gauge.Model = new CircularClassicModel();
                    break;
                case GaugeModel.IStyle:
                    Gauge.Model = new CircularIStyleModel();
                    break;
                case GaugeModel.Progressive:
                    Gauge.Model = new CircularProgressiveModel();
                    break;
                case GaugeModel.MagicLight:
                    Gauge.Model = new CircularMagicLightModel();
                    break;
                default:
                    Gauge.Model = new CircularDefaultModel();
                    break;
            }
        }

        public GaugeModel GetModel() 
        {
            // The Circular prefix is stripped from the active model's type name, so
            // CircularIStyleModel becomes IStyle.
            return GetModel(Gauge.ActualModel, "Circular");
        }

        public bool IsDarkBackground()
        {
            // A Ring is always reported as dark, since its scale has no layer to inspect and it
            // shows a dark grey track.
            if (CircularGaugeType == CircularGaugeType.Ring)
                return true;

            var layer = Gauge.Scales.First().Layers.First();

            // The first layer's presentation is read through the non-public ActualPresentation
            // property by reflection. Removing HalfTop from its type name maps a half-dial
            // presentation to the type with that part dropped, in the same assembly.
            string typeName =
                ((PredefinedArcScaleLayerPresentation)typeof(ArcScaleLayer)
                    .GetProperty("ActualPresentation", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .GetValue(layer))
                .GetType().Name
                .Replace("HalfTop", "");

            Type type = typeof(PredefinedArcScaleLayerPresentation).Assembly.GetType("DevExpress.Xpf.Gauges." + typeName);

            // If no type has the stripped name, the background is reported as light.
            if (type == null)
                return false;

            // A fresh instance built with the parameterless constructor supplies that
            // presentation's default Fill.
            var instance = (PredefinedArcScaleLayerPresentation)Activator.CreateInstance(type);

            var brush = instance.Fill;
            if (brush == null)
                return false;

            var gradientBrush = brush as GradientBrush;
            // A gradient fill is judged by its first stop's colour; any other brush is read as
            // solid.
            Color color = ((brush is GradientBrush)
                ? gradientBrush.GradientStops.FirstOrDefault()?.Color
                : null) ?? ((SolidColorBrush)brush).Color;

            // Rec. 709 weights are applied to linear scRGB channels, so a sRGB grey of 128 per
            // channel gives about 0.22 and counts as dark, while white gives 1.0.
            double brightness = (0.2126 * color.ScR + 0.7152 * color.ScG + 0.0722 * color.ScB);

            return brightness < 0.5;
        }

        #endregion
    }
}
