/*
 * Provides fixed tables mapping gauge enums to the display names for eight models, two gauge kinds
 * and three circular shapes.
 */
using System.Collections.Generic;
using Worm.Ui.Core.UiElements;

namespace Worm.Ui.Wpf.UiControls.UiGauge
{
    internal static class GaugeDictionary
    {
        public static Dictionary<GaugeModel, string> Model { get; } = new Dictionary<GaugeModel, string>
        {
            {GaugeModel.CleanWhite,"Czysty Biały"},
            {GaugeModel.Cosmic, "Kosmiczny"},
            {GaugeModel.Smart, "Elegancki"},
            {GaugeModel.YellowSubmarine, "Żółta Łódź"},
            {GaugeModel.Classic, "Klasyczny"},
            {GaugeModel.IStyle, "IStyle"},
            {GaugeModel.Progressive, "Nowoczesny"},
            {GaugeModel.MagicLight, "Magiczne Światło"},
        };

        public static Dictionary<AnalogGaugeType, string> Type { get; } = new Dictionary<AnalogGaugeType, string>
        {
            {AnalogGaugeType.Circular,"Kołowy"},
            {AnalogGaugeType.Linear, "Liniowy"},
        };

        /// <summary>
        /// The keys are the three shapes CircularGauge handles by name; any other value falls to
        /// its half-top layout.
        /// </summary>
        public static Dictionary<CircularGaugeType, string> CircularType { get; } = new Dictionary<CircularGaugeType, string>
        {
            {CircularGaugeType.Full,"Pełny"},
            {CircularGaugeType.HalfUp, "Półpełny"},
            {CircularGaugeType.Ring, "Pierścień"},
        };
    }
}
