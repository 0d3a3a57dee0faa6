using System;
using System.Collections.Generic;
using System.Linq;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    /// <summary>
    /// Selected objects of one plan level (main or derived) turned into plan lines for work orders.
    /// Derived plans take a sub work order type when one is defined.
    /// </summary>
    public class LevelGroup
    {
        private readonly object[] _objects;
        private List<Manufacture> _manufactures;

        public LevelGroup(bool isMain, IEnumerable<object> objects)
        {
            IsMain = isMain;
            _objects = objects.ToArray();
            var defaultType = ManufactureModule.Settings.DefaultWorkOrderType;
            WorkOrderType = isMain ? defaultType
                : DbObject<WorkOrderType>.Where(t => t.WorkOrderForm == WorkOrderForm.SubWorkOrder).Get() ?? defaultType;
        }

        public bool IsMain { get; }

        public WorkOrderType WorkOrderType { get; set; }

        public IEnumerable<Manufacture> Manufactures => _manufactures ?? _objects.OfType<Manufacture>();

        /// <summary>Keeps the selected plan lines and adds a plan line for each selected sales-order line.</summary>
        public Result CreateManufacures()
        {
            var result = new Result();
            _manufactures = _objects.OfType<Manufacture>().ToList();
            foreach (var line in _objects.OfType<SalesOrderLine>())
            {
                var r = Manufacture.CreateManufacture(line);
                result.Append(r);
                if (r.Succeed && r.Data != null)
                    _manufactures.Add(DbObject<Manufacture>.Get(Convert.ToInt32(r.Data)));
            }
            return result;
        }
    }
}
