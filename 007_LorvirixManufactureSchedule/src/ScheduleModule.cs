using System.Collections.Generic;
using Lorvirix.Manufacture.Business.Schedules;
using Worm;

namespace Lorvirix.Manufacture.Schedule
{
  /// <summary>
  /// Registers the calendar tables the schedule edits beside the ones ManufactureModule registers
  /// (Calendar, Schedule, ScheduleEvent).
  /// </summary>
  public class ScheduleModule : WormModule
  {
    public override IEnumerable<TableAdapter> RegisteredAdapters
    {
      get
      {
        yield return DbObject<CalendarPeriod>.Adapter;
        yield return DbObject<CalendarHoliday>.Adapter;
        yield return DbObject<CalendarTemplate>.Adapter;
        yield return DbObject<CalendarEvent>.Adapter;
      }
    }
  }
}
