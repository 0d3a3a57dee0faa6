/*
 * Contract that wraps a DevExpress analog gauge, with setters for its minimum, maximum and current
 * value, label formatting and colour, a GaugeModel to get and set, and a dark-background check.
 */
using DevExpress.Xpf.Gauges;
using Worm.Ui.Core.UiElements;
using System.Windows.Media;

namespace Worm.Ui.Wpf.UiControls.UiGauge
{
    public interface IGauge
    {
        AnalogGaugeControl BaseGauge { get; set; }
        bool ShowPercent { get; set; }
        void SetMinValue(double min);
        void SetMaxValue(double max);
        void SetCurrentValue(double curr);
        void SetLabelFormat();
        void SetCustomLaberValue();
        void SetCustomLaberColor(Brush color);
        void SetModel(GaugeModel model);
        GaugeModel GetModel();
        bool IsDarkBackground();
    }
}
