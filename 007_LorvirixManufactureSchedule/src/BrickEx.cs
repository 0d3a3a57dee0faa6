using Lorvirix.Manufacture.Business;

namespace Lorvirix.Manufacture.Schedule
{
  using Schedule = Lorvirix.Manufacture.Business.Schedules.Schedule;

  /// <summary>
  /// The business data behind a brick: what it makes and the schedule that stores it (null until
  /// the brick is put on the plan).
  /// </summary>
  public abstract class BrickEx
  {
    public Schedule Schedule { get; set; }

    public abstract RoutingLine RoutingLine { get; }

    public abstract WorkOrderLine WorkOrderLine { get; }

    public abstract Process Process { get; }

    public abstract Item Item { get; }

    public abstract int ProcessNr { get; }

    public abstract LineState LineState { get; }

    public SalesOrder SalesOrder => WorkOrderLine?.WorkOrder?.SalesOrderDocument;

    /// <summary>
    /// The brick belongs to a line planned as part of another (a sub-assembly of it).
    /// </summary>
    public abstract bool IsDerived { get; }

    public abstract bool IsDerivedFrom(WorkOrderLine line);

    /// <summary>
    /// A copy for a split part or a snapshot; the schedule is shared until AddToSchedule gives the
    /// copy its own.
    /// </summary>
    public BrickEx Clone() => (BrickEx)MemberwiseClone();
  }
}
