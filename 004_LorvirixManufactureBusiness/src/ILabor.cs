/*
 * Exposes Worm query commands for work-order labors and routing lines.
 */
using Worm;

namespace Lorvirix.Manufacture.Business
{
  public interface ILabor
  {
    IDbObjectCommand<WorkOrderLabor> LaborsCommand { get; }

    IDbObjectCommand<RoutingLine> RoutingLinesCommand { get; }
  }
}
