/*
 * Week number that follows the current culture's calendar, week rule and first day of the week.
 * The same date can therefore give different numbers under different regional settings. A non-date
 * operand gives null.
 */
using System;
using System.Globalization;

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>Expression function: the week of the year of a date by the current culture.</summary>
    public class UniCustomOperatorGetWeekOfYear : UniCustomOperatorBase
    {
        public override string Name => "UniGetWeekOfYear";

        public override string Description => "Zwraca numer tygodnia w roku wg ustawień regionalnych\r\nPrzykład:UniGetWeekOfYear([Date])";

        public override int MinOperandCount => 1;

        public override int MaxOperandCount => 1;

        public override object Evaluate(params object[] operands)
        {
            if (!(operands[0] is DateTime date))
                return null;
            var format = CultureInfo.CurrentCulture.DateTimeFormat;
            return format.Calendar.GetWeekOfYear(date, format.CalendarWeekRule, format.FirstDayOfWeek);
        }
    }
}
