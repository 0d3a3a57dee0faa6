using System;

namespace Lorvirix.Manufacture.Schedule.Planer
{
    /// <summary>
    /// Polish noun forms after a number: a fraction (1,5 cyklu), one (1 cykl), 2-4 (2 cykle) and
    /// the rest (5 cykli, 12 cykli, 22 cykle).
    /// </summary>
    public sealed class NumeralTip
    {
        private readonly string _fraction, _one, _few, _many;

        public NumeralTip(string fraction, string one, string few, string many)
        {
            _fraction = fraction;
            _one = one;
            _few = few;
            _many = many;
        }

        public string Get(double value)
        {
            if (value != Math.Floor(value))
                return _fraction;
            var n = Math.Abs((long)value);
            if (n == 1)
                return _one;
            long units = n % 10, tens = n % 100;
            return units >= 2 && units <= 4 && (tens < 12 || tens > 14) ? _few : _many;
        }
    }
}
