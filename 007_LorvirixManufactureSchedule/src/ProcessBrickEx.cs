using Lorvirix.Manufacture.Business;

namespace Lorvirix.Manufacture.Schedule
{
  /// <summary>
  /// A free process put on a machine by hand, outside any work order.
  /// </summary>
  public sealed class ProcessBrickEx : BrickEx
  {
    private readonly Process _process;

    public ProcessBrickEx(Process process)
    {
      _process = process;
    }

    public override RoutingLine RoutingLine => null;

    public override WorkOrderLine WorkOrderLine => null;

    public override Process Process => _process;

    public override Item Item => null;

    public override int ProcessNr => 0;

    public override LineState LineState => LineState.Active;

    public override bool IsDerived => false;

    public override bool IsDerivedFrom(WorkOrderLine line) => false;
  }
}
