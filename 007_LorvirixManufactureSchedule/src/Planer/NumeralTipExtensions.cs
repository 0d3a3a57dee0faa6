/*
 * Writes a number, a space and the noun form NumeralTip picks for it, like 2 cykle.
 */
namespace Lorvirix.Manufacture.Schedule.Planer
{
    public static class NumeralTipExtensions
    {
        public static string WithTip(this double value, NumeralTip tip) => value + " " + tip.Get(value);

        public static string WithTip(this int value, NumeralTip tip) => value + " " + tip.Get(value);
    }
}
