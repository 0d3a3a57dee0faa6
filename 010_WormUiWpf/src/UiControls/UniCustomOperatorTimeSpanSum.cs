/*
 * Sums one to ten operands as a TimeSpan. A non-TimeSpan operand is read as a tick count through
 * Convert.ToInt64, so 600000000 adds one minute. A value that cannot convert throws.
 */
using System;

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>Expression function: the sum of time spans (given as TimeSpan or ticks); nulls count as zero.</summary>
    public class UniCustomOperatorTimeSpanSum : UniCustomOperatorBase
    {
        public override string Name => "UniTimeSpanSum";

        public override string Description => "Zwraca sumę czasów\r\nPrzykład:UniTimeSpanSum([SetupTime], [WorkTime])";

        public override int MinOperandCount => 1;

        public override int MaxOperandCount => 10;

        public override object Evaluate(params object[] operands)
        {
            var sum = TimeSpan.Zero;
            foreach (var operand in operands)
            {
                if (operand is TimeSpan span)
                    sum += span;
                else if (operand != null)
                    sum += TimeSpan.FromTicks(Convert.ToInt64(operand));
            }
            return sum;
        }
    }
}
