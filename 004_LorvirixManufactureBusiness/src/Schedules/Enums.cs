/*
 * Bit-flag enums for scheduling, combined with | and tested with &.
 */
using System;

namespace Lorvirix.Manufacture.Business.Schedules
{
  /// <summary>
  /// Schedule reads and writes these bits through IsLocked and AutoExtend; both set gives 3.
  /// </summary>
  [Flags]
  public enum ScheduleFlags
  {
    None = 0,
    Locked = 1,
    AutoExtend = 2
  }

  [Flags]
  public enum DaysOfWeek
  {
    None = 0,
    Sunday = 1,
    Monday = 2, 
    Tuesday = 4,
    Wednesday = 8,
    Thursday = 16,
    Friday = 32,
    Saturday = 64,
    /// <summary>
    /// 2+4+8+16+32 = 62. Weekend is 1+64 = 65, and All is 127.
    /// </summary>
    WorkDays = Monday | Tuesday | Wednesday | Thursday | Friday,
    Weekend = Sunday | Saturday,
    All = WorkDays | Weekend
  }
}
