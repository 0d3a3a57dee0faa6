using Lorvirix.Manufacture.Business;

namespace Lorvirix.Manufacture.Schedule
{
  using Schedule = Lorvirix.Manufacture.Business.Schedules.Schedule;

  /// <summary>
  /// An operation loaded from a stored schedule; a line is derived when it has a parent line.
  /// </summary>
  public sealed class ScheduleBrickEx : BrickEx
  {
    private readonly WorkOrderLine _workOrderLine;

    /// <summary>
    /// The line is kept, so split parts with new schedules still point at the planned instance.
    /// </summary>
    public ScheduleBrickEx(Schedule schedule)
    {
      Schedule = schedule;
      _workOrderLine = schedule.WorkOrderLine;
    }

    public override RoutingLine RoutingLine => Schedule.RoutingLine;

    public override WorkOrderLine WorkOrderLine => _workOrderLine;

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
