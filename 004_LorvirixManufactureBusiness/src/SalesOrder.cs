/*
 * Maps sales orders to the trade-document table through its category filter. It gives access to
 * the work orders and work order lines linked through SalesOrderLink, to labor worker factories
 * and to a package worker built around this order, each created on first access and cached. The
 * single WorkOrder and WorkOrderLine fall back to new, unsaved objects when no link exists, so
 * callers always get a non-null object.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Serialization;
using Worm;
using Worm.Features;
using Worm.Attachments;
using Hydra.Core;
using Hydra.Enova;
using Lorvirix.Manufacture.Business.Schedules;
using Lorvirix.Manufacture.Business.Extensions;

namespace Lorvirix.Manufacture.Business
{ 
    [DbTable("DokHandlowe", "DokHandlowe.Kategoria=302", TableFlags.IgnoreCompany)]
    public class SalesOrder : LinedDocument<SalesOrder, SalesOrderLine>
    {
        #region WorkOrders


        private WorkOrderLine _workOrderLine;
        private DbSet<WorkOrderLine> _workOrderLines;

        private WorkOrder _workOrder;
        private DbSet<WorkOrder> _workOrders;

        public WorkOrderLine WorkOrderLine
        {
            get { return _workOrderLine ?? (_workOrderLine = SalesOrderLink.GetWorkOrderLineBySalesOrderId( Id ) ?? new WorkOrderLine()); }
        }


		public DbSet<WorkOrderLine> WorkOrderLines
        {
            get { return _workOrderLines ?? (_workOrderLines = SalesOrderLink.GetWorkOrderLinesBySalesOrderId(Id)); }
        }


        public WorkOrder WorkOrder
        {
            get { return _workOrder ?? (_workOrder = SalesOrderLink.GetWorkOrderBySalesOrderId(Id)??new WorkOrder()); }
        }


        public DbSet<WorkOrder> WorkOrders
        {
            get { return _workOrders ?? (_workOrders = SalesOrderLink.GetWorkOrdersBySalesOrderId(Id)); }
		}

        private ProcessLaborWorkerFactory _processLaborWorker;
        private MachineLaborWorkerFactory _machineLaborWorker;
        private WorkCenterLaborWorkerFactory _workCenterLaborWorker;

        public ProcessLaborWorkerFactory ProcessLaborWorker
        {
            get
            {
                return _processLaborWorker ?? (_processLaborWorker = new ProcessLaborWorkerFactory(this));
            }
        }

        public MachineLaborWorkerFactory MachineLaborWorker
        {
            get
            {
                return _machineLaborWorker ?? (_machineLaborWorker = new MachineLaborWorkerFactory(this));
            }
        }

        public WorkCenterLaborWorkerFactory WorkCenterLaborWorker
        {
            get
            {
                return _workCenterLaborWorker ?? (_workCenterLaborWorker = new WorkCenterLaborWorkerFactory(this));
            }
        }
        #region Packages

        public IEnumerable<Package> Packages
        {
            // Packages are gathered from each line's work order line every time this is
            // enumerated; the result is not cached.
            get { return Lines.SelectMany(ln => ln.WorkOrderLine.Packages); }
		}

		private PackageWorkerFactory _packageWorker;

		public PackageWorkerFactory PackageWorker
		{
			get { return _packageWorker ?? (_packageWorker = new PackageWorkerFactory(this)); }
		}

        public override void Clear()
        {
			// The linked work-order caches and labor worker factories are reset and rebuilt on
			// next access; _packageWorker is kept.
			_workOrder = null;
			_workOrders = null;
            _workOrderLine = null;
            _workOrderLines = null;
			_machineLaborWorker = null;
			_processLaborWorker = null;
			_workCenterLaborWorker = null;
		}

        #endregion Packages

        #endregion WorkOrders
    }
}
