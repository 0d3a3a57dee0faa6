/*
 * Internal contract for a time span with a start date, an optional finish date and a labor
 * duration.
 */
using System;

namespace Lorvirix.Manufacture.Business
{
  internal interface ILaborTime
  {
    DateTime StartDate { get; set; }

    DateTime? FinishDate { get; set; }

    TimeSpan LaborTime { get; set; }
  }
}
