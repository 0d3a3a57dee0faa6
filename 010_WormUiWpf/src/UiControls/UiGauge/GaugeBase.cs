/*
 * Holds the analog gauge control for derived gauges, plus helpers that format its scale labels.
 * The control is created lazily as a linear gauge unless a subclass assigns one first. ShowPercent
 * switches labels between percent of the scale end and plain numbers.
 */
using DevExpress.Xpf.Gauges;
using System;
using System.Linq;
using Worm.Ui.Core.UiElements;

namespace Worm.Ui.Wpf.UiControls.UiGauge
{
    internal class GaugeBase
    {
        AnalogGaugeControl _gaugeControl;
        public AnalogGaugeControl BaseGauge
        {
            get => _gaugeControl ?? (_gaugeControl = new LinearGaugeControl());
            set => _gaugeControl = value;
        }
        public bool ShowPercent { get; set; }

        protected void SetLabelFormat(ScaleLabelOptions labelOptions,
            double endValue)
        {
            if (ShowPercent)
            {
                labelOptions.FormatString = "{0:0%}";
                // Ticks are scaled by 1/end, and the percent format multiplies by 100, so with end
                // 200 the tick at 100 reads 50%.
                labelOptions.Multiplier = 1 / endValue;
            }
            else
            {
                labelOptions.FormatString = "{0:0}";
                labelOptions.Multiplier = 1;
            }
        }

        protected void SetCustomLaberValue(ScaleCustomLabelCollection customLabels,
            double curretValue,
            double scaleEndValue)
        {
            if (ShowPercent)
            {
                // This is the percent of the end, not of the span from the start: value 45 with
                // end 180 shows 25%.
                var value = Math.Round(100 * curretValue / scaleEndValue, 2);
                customLabels.First().Content = string.Format("{0:0}%", value);
            }
            else
            {
                customLabels.First().Content = string.Format("{0:0.00}",curretValue);
            }
        }

        protected static GaugeModel GetModel(GaugeModelBase actualModel,
            string baseModelName)
        {
            // Removing the prefix and the "Model" suffix must leave an exact enum name; otherwise Enum.Parse throws.
            var modelName = actualModel.GetType().Name.Replace(baseModelName, "");
            if (modelName.EndsWith("Model"))
                modelName = modelName.Substring(0, modelName.Length - "Model".Length);
            return (GaugeModel)Enum.Parse(typeof(GaugeModel), modelName);
        }
    }
}
