/*
 * Scales a TimeSpan by a double through its ticks, truncating toward zero: 10 ticks divided by 3
 * gives 3.
 */
using System;

namespace Worm {
	public static class TimeSpanExtensions {
		public static TimeSpan Div(this TimeSpan span, double divisor) => TimeSpan.FromTicks((long)(span.Ticks / divisor));

		public static TimeSpan Mul(this TimeSpan span, double factor) => TimeSpan.FromTicks((long)(span.Ticks * factor));
	}
}
