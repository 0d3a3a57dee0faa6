/*
 * Reads and writes the schedule's settings through Setting, one key per property. The plan values
 * (start, horizon, backward planning and conflict mode) are stored without a user. The view values
 * are stored with Session.LoggedUser, so each user keeps their own. Each getter passes the value
 * to use when nothing is stored, such as today for the dates or 100 for the day width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvirix.Manufacture.Schedule.Planer;
using Worm.Authentication;
using Worm.Settings;

namespace Lorvirix.Manufacture.Schedule
{
  /// <summary>
  /// Settings of the schedule under "Schedule.*" keys, stored at once: the plan for everybody, the
  /// view for the logged user.
  /// </summary>
  public static class ScheduleSettings
  {
    public static DateTime PlanStart
    {
      get => Setting.GetValue("Schedule.PlanStart", DateTime.Today);
      set => Setting.SetValue("Schedule.PlanStart", value);
    }

    public static TimeSpan PlanHorizon
    {
      get => Setting.GetValue("Schedule.PlanHorizon", TimeSpan.FromDays(90));
      // When no horizon is stored, the plan window ends 90 days after PlanStart; Scheduler adds
      // this span to PlanStart to get the window's end.
      set => Setting.SetValue("Schedule.PlanHorizon", value);
    }

    public static bool BackwardPlanning
    {
      get => Setting.GetValue("Schedule.BackwardPlanning", false);
      set => Setting.SetValue("Schedule.BackwardPlanning", value);
    }

    /// <summary>
    /// Written by ScheduleControl under the same key.
    /// </summary>
    public static ConflictResolveMode ConflictResolveMode => Setting.GetValue("Schedule.ConflictResolveMode", ConflictResolveMode.DontCrossOverLoads);

    public static bool ShowConnectors
    {
      get => Setting.GetValue(Session.LoggedUser, "Schedule.ShowConnectors", false);
      set => Setting.SetValue(Session.LoggedUser, "Schedule.ShowConnectors", value);
    }

    public static DateTime VisibleStart
    {
      get => Setting.GetValue(Session.LoggedUser, "Schedule.VisibleStart", DateTime.Today);
      set => Setting.SetValue(Session.LoggedUser, "Schedule.VisibleStart", value);
    }

    public static int DayWidth
    {
      get => Setting.GetValue(Session.LoggedUser, "Schedule.DayWidth", 100);
      set => Setting.SetValue(Session.LoggedUser, "Schedule.DayWidth", value);
    }

    public static int ResourceHeight
    {
      get => Setting.GetValue(Session.LoggedUser, "Schedule.ResourceHeight", 25);
      set => Setting.SetValue(Session.LoggedUser, "Schedule.ResourceHeight", value);
    }

    public static int VerticalPosition
    {
      get => Setting.GetValue(Session.LoggedUser, "Schedule.VerticalPosition", 0);
      set => Setting.SetValue(Session.LoggedUser, "Schedule.VerticalPosition", value);
    }

    /// <summary>
    /// Ids of the collapsed machines, kept as "3;7;12".
    /// </summary>
    public static IEnumerable<int> HiddenMachines
    {
      // A stored "3;;12" reads as 3 and 12, because empty entries are dropped, and no stored value
      // reads as no machines. ToArray parses every entry at read time, so a non-numeric entry
      // throws here and not later while enumerating.
      get => (Setting.GetValue<string>(Session.LoggedUser, "Schedule.HiddenMachines") ?? string.Empty)
        .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
      // The list is written back in the same semicolon form, so an empty list stores an empty
      // string.
      set => Setting.SetValue(Session.LoggedUser, "Schedule.HiddenMachines", string.Join(";", value));
    }
  }
}
