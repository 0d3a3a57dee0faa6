using System;

namespace Lorvirix.Manufacture.Schedule.Planer
{
    /// <summary>
    /// Device resolution; sizes are given for 96 DPI and scaled to it.
    /// </summary>
    public readonly struct Dpi
    {
        private readonly float _value;

        private Dpi(float value)
        {
            _value = value;
        }

        public static explicit operator Dpi(float value) => new Dpi(value);

        public int Scale(int value) => (int)Math.Round(value * _value / 96f);
    }
}
