using Lorvirix.Manufacture.Business;

namespace Lorvirix.Manufacture.Schedule
{
  /// <summary>
  /// A routing-line operation of a work-order line being added to the plan; derivedFrom is the line
  /// selected for planning that this one was planned with.
  /// </summary>
  public sealed class WorkOrderBrickEx : BrickEx
  {
    private readonly RoutingLine _routingLine;
    private readonly WorkOrderLine _workOrderLine;
    private readonly WorkOrderLine _derivedFrom;

    public WorkOrderBrickEx(RoutingLine routingLine, WorkOrderLine woLine, WorkOrderLine derivedFrom)
    {
      _routingLine = routingLine;
      _workOrderLine = woLine;
      _derivedFrom = derivedFrom;
    }

    public override RoutingLine RoutingLine => _routingLine;

    public override WorkOrderLine WorkOrderLine => _workOrderLine;

    /// <summary>
    /// Null: only free processes store their process, which marks them when loaded.
    /// </summary>
    public override Process Process => null;

    public override Item Item => _workOrderLine.Item;

    public override int ProcessNr => _routingLine.LineNr;

    public override LineState LineState => _workOrderLine.LineState;

    public override bool IsDerived => _derivedFrom != null && _derivedFrom.Id != _workOrderLine.Id;

    public override bool IsDerivedFrom(WorkOrderLine line) => IsDerived && _derivedFrom.Id == line.Id;
  }
}
