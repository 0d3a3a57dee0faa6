/*
 * Serves as the base for rules that expand a CalendarEvent into on/off switch points within a
 * window. GetPeriods turns such points into periods. It sorts the points by time and tracks the
 * on/off state, opening a span at each switch to on and closing it at each switch to off. Spans
 * that overlap or touch are merged, and each finished period is clipped to the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorvirix.Manufacture.Business.Schedules {
    public abstract class Repetition {

        public abstract IEnumerable<KeyValuePair<DateTime, bool>> GetChanges(CalendarEvent evnt, IPeriod window, ICollection<DateTime> excludeDays);

        public static IEnumerable<Period> GetPeriods(IEnumerable<KeyValuePair<DateTime, bool>> changes, bool invert, IPeriod window) {
            var start = DateTime.MinValue;
            var end = DateTime.MaxValue;
            // The state starts as off and only transitions count, so a repeated on while already
            // on is ignored.
            var state = false;

            IEnumerable<KeyValuePair<DateTime, bool>> periodsChanges = changes.OrderBy(kv => kv.Key);
            // In invert mode every value is flipped by the XOR below, and the window bounds are
            // added to open and close the outer gaps. Trace: with occurrence 06–14 in window
            // 00–24, the points become on 00, off 06, on 14, off 24. That yields 00–06 and 14–24.
            if(invert)
                periodsChanges = periodsChanges
                    .Prepend(new(window.Start, false))
                    .Append(new(window.End, true));

            Period current = null;
            using(var changesEnum = periodsChanges.GetEnumerator())
                while(changesEnum.MoveNext()) {
                    var currentState = changesEnum.Current.Value ^ invert;

                    if(currentState != state) {
                        var date = changesEnum.Current.Key;
                        if(currentState) {
                            start = date;
                        } else {
                            end = date;
                            // Zero-length spans are dropped.
                            if(end > start) {
                                var newPeriod = new Period(start, end);
                                if(current == null)
                                    current = newPeriod;
                                else if(!current.Merge(newPeriod)){
                                    if(current.Intersects(window))
                                        yield return current.Intersection(window);
                                    current = newPeriod;
                                }
                            }
                        }
                        state = currentState;
                    }
                }

            // An on point with no later off never closes a span and produces no period.
            if(current != null && current.Intersects(window))
                yield return current.Intersection(window);
        }
    }
}
