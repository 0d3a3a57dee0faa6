/*
 * Contract for a bill-of-materials object that is both persisted (IDbObject) and featurable. It
 * exposes its header fields, linked item, product and work-order line, and several line
 * collections as Worm DbSets. It also declares operations that add lines, save a temporary copy,
 * number the lines and compute cost and labor time for a planned quantity.
 */
using System;
using System.ComponentModel;
using Worm;
using Worm.Features;

namespace Lorvirix.Manufacture.Business
{
  public interface IBOM : IFeaturable, IDbObject
  {
    string Shortcut { get; set; }

    string Name { get; set; }

    string Description { get; set; }

    int ItemId { get; set; }

    decimal BatchSize { get; set; }

    BOMType Type { get; set; }

    bool MultiLevelBOM { get; set; }

    decimal EstimatedCost { get; set; }

    TimeSpan LaborTime { get; set; }

    /// <summary>
    /// Read-only here even though Type is settable.
    /// </summary>
    bool IsPhantomBOM { get; }

    bool IsTemp { get; set; }

    bool IsTempNew { get; set; }

    Item Item { get; set; }

    Product Product { get; set; }

    WorkOrderLine WorkOrderLine { get; }

    DbSet<BOMLine> Lines { get; }

    DbSet<BOMLine> LinesTree { get; }

    DbSet<BOMLine> RoutingLinesTree { get; }

    DbSet<BOMLine> ItemLines { get; }

    DbSet<RoutingLine> RoutingLines { get; }

    DbSet<BOMLine> PhantomLinesTree { get; }

    Manufacture Manufacture { get; }

    BOMLine OutputLine { get; }

    Result SaveTemporary();

    BOMLine AddLine(Item item, int? parentLineId, decimal quantity, decimal scrap, bool input, bool output);

    decimal GetEstimatedCost(decimal planQty);

    TimeSpan GetLaborTime(decimal planQty);

    Result SetLinesNumbers();
  }
}
