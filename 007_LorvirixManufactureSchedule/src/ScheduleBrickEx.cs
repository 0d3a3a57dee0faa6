using Lorvirix.Manufacture.Business;

namespace Lorvirix.Manufacture.Schedule
{
  using Schedule = Lorvirix.Manufacture.Business.Schedules.Schedule;

  /// <summary>
  /// An operation loaded from a stored schedule; a line is derived when it has a parent line.
  /// </summary>
  public sealed class ScheduleBrickEx : BrickEx
  {
    public ScheduleBrickEx(Schedule schedule)
    {
      Schedule = schedule;
    }

    public override RoutingLine RoutingLine => Schedule.RoutingLine;

    public override WorkOrderLine WorkOrderLine => Schedule.WorkOrderLine;

    public override Process Process => Schedule.Process;

    public override Item Item => Schedule.Item;

    public override int ProcessNr => Schedule.ProcessNr;

    public override LineState LineState => Schedule.LineState;

    public override bool IsDerived => (WorkOrderLine?.ParentId ?? 0) != 0;

    /// <summary>
    /// True when the line is a descendant of the given one, at any depth.
    /// </summary>
    public override bool IsDerivedFrom(WorkOrderLine line)
    {
      for (var wol = WorkOrderLine; (wol?.ParentId ?? 0) != 0; wol = wol.Parent)
        if (wol.ParentId == line.Id)
          return true;
      return false;
    }
  }
}
