/*
 * Time interval with settable Start and End and a read-only Duration, which implementers derive.
 */
using System;

namespace Lorvirix.Manufacture.Business.Schedules
{
  public interface IPeriod
  {
    DateTime Start { get; set; }

    DateTime End { get; set; }

    TimeSpan Duration { get; }
  }
}
