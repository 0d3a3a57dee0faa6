/*
 * ISO 8601 week number, independent of culture: weeks start on Monday and week 1 holds the year's
 * first Thursday, so early January days can fall in week 52 or 53. A non-date gives null.
 */
using System;
using System.Globalization;

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>Expression function: the ISO 8601 week of a date.</summary>
    public class UniCustomOperatorGetWeekOfYearIso : UniCustomOperatorBase
    {
        public override string Name => "UniGetWeekOfYearIso";

        public override string Description => "Zwraca numer tygodnia w roku wg ISO 8601\r\nPrzykład:UniGetWeekOfYearIso([Date])";

        public override int MinOperandCount => 1;

        public override int MaxOperandCount => 1;

        public override object Evaluate(params object[] operands) =>
            operands[0] is DateTime date ? ISOWeek.GetWeekOfYear(date) : (object)null;
    }
}
