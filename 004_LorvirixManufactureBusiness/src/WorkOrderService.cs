/*
 * Database entity for a service done on a work order, holding foreign keys, cost, date,
 * description and a subcontract flag. Each navigation property loads its object by id on first
 * read and caches it in a private field. Each setter writes the id and cascades: setting a line
 * also sets the work order and unit, and setting a process or routing line also sets the work
 * center and subcontract flag. Clear drops the cached objects, OnBeforeSave validates before a
 * save, and the Select overloads query by work order or line while pre-filling the caches.
 */
using System;
using System.Linq.Expressions;

using Worm;
using Worm.Authentication;

using Hydra.Enova;

using Lorvirix.Manufacture.Business.Schedules;

namespace Lorvirix.Manufacture.Business
{
    [DbTable]
    [Permission(Permission.WorkOrderServices)]
    public class WorkOrderService : MRPUnitBase<WorkOrderService>
    {
        #region Constructors

        public WorkOrderService()
        {
            Date = Factory.DbNow;
        }

        #endregion

        /// <summary>
        /// Caches behind the navigation properties; null means the next read loads the object by
        /// its id.
        /// </summary>
        private string _description;
        private bool _subcontract;
        private WorkOrder _workOrder;
        private WorkOrderLine _workOrderLine;
        private WorkCenter _workCenter;
        private Process _process;
        private RoutingLine _routingLine;
        private Contractor _contractor;
        private PurchaseDocument _purchaseDocument;

        #region DB Properties

        /// <summary>
        /// Required and not nullable, so an unset work order or line is stored as ZeroId rather
        /// than null.
        /// </summary>
        [DbField("WorkOrderID", FieldFlags.Required)]
        public int WorkOrderId { get; set; }

        [DbField("WorkOrderItemID", FieldFlags.Required)]
        public int WorkOrderLineId { get; set; }

        /// <summary>
        /// The optional links are nullable ids, and their setters reset them to NullId.
        /// </summary>
        [DbField("ProcessID", FieldFlags.Required | FieldFlags.Nullable)]
        public int? ProcessId { get; set; }

        [DbField("RoutingProcessID", FieldFlags.Required | FieldFlags.Nullable)]
        public int? RoutingLineId { get; set; }

        [DbField("WorkCenterID", FieldFlags.Required | FieldFlags.Nullable)]
        public int? WorkCenterId { get; set; }

        [DbField(FieldFlags.Required | FieldFlags.Nullable)]
        public int? ContractorId { get; set; }

        [DbField(FieldFlags.Required | FieldFlags.Nullable)]
        public int? PurchaseDocumentId { get; set; }

        [DbField(20, 4)]
        public decimal Cost { get; set; }

        [DbField]
        public DateTime Date { get; set; }

        [DbField(int.MaxValue, FieldFlags.Nullable)]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        [DbField]
        public bool Subcontract
        {
            get
            {
                return _subcontract;
            }
            set
            {
                _subcontract = value;
                OnPropertyChanged("Subcontract");
            }
        }

        #endregion

        public WorkOrder WorkOrder
        {
            get
            {
                // Loads by WorkOrderId only when nothing is cached; changing WorkOrderId directly
                // does not refresh an object already cached here.
                return _workOrder ?? (_workOrder = DbObject<WorkOrder>.GetOrCreate(WorkOrderId));
            }
            set
            {
                _workOrder = value;
                if (_workOrder != null)
                {
                    WorkOrderId = _workOrder.Id;
                    // The service takes its UnitId from the work order.
                    UnitId = _workOrder.UnitId;
                }
                else
                {
                    // Clearing the work order resets only the id; UnitId keeps its previous value.
                    WorkOrderId = ZeroId;
                }
                OnPropertyChanged("WorkOrder");
            }
        }

        public WorkOrderLine WorkOrderLine
        {
            get
            {
                return _workOrderLine ?? (_workOrderLine = DbObject<WorkOrderLine>.GetOrCreate(WorkOrderLineId));
            }
            set
            {
                _workOrderLine = value;
                if (_workOrderLine != null)
                {
                    WorkOrderLineId = _workOrderLine.Id;
                    // Setting a line also sets its work order, which in turn sets WorkOrderId and
                    // UnitId.
                    WorkOrder = _workOrderLine.WorkOrder;
                }
                else
                {
                    // A null line resets only the line id; the work order stays as it was.
                    WorkOrderLineId = ZeroId;
                }
                OnPropertyChanged("WorkOrderLine");
            }
        }

        
        public WorkCenter WorkCenter
        {
            get
            {
                return _workCenter ?? (_workCenter = DbObject<WorkCenter>.GetOrCreate(WorkCenterId));
            }
            set
            {
                _workCenter = value;
                if (_workCenter != null)
                {
                    WorkCenterId = _workCenter.Id;
                    // Subcontract follows the work center's flag each time a work center is
                    // assigned, overwriting any value set before.
                    Subcontract = _workCenter.Subcontract;
                }
                else
                {
                    // A null work center leaves Subcontract unchanged.
                    WorkCenterId = NullId;
                }
                OnPropertyChanged("WorkCenter");
            }
        }

        
        public Process Process
        {
            get
            {
                return _process ?? (_process = DbObject<Process>.GetOrCreate(ProcessId));
            }
            set
            {
                _process = value;
                if (_process != null)
                {
                    ProcessId = _process.Id;
                    // Assigning a process replaces the work center, and with it Subcontract; if
                    // RoutingLine is set afterwards, its work center wins.
                    WorkCenter = _process.WorkCenter;
                    // The process name fills Description only when it is empty, so a typed
                    // description is kept.
                    if (string.IsNullOrEmpty(Description))
                    {
                        Description = _process.Name;
                    }
                }
                else
                {
                    // A null process clears only the id; the work center and description set
                    // earlier remain.
                    ProcessId = NullId;
                }
            }
        }

        
        public RoutingLine RoutingLine
        {
            get
            {
                return _routingLine ?? (_routingLine = DbObject<RoutingLine>.GetOrCreate(RoutingLineId));
            }
            set
            {
                _routingLine = value;
                if (_routingLine != null)
                {
                    RoutingLineId = _routingLine.Id;
                    // Same cascade as Process: the routing line's work center overwrites the
                    // current one.
                    WorkCenter = _routingLine.WorkCenter;
                }
                else
                {
                    RoutingLineId = NullId;
                }
                OnPropertyChanged("RoutingLine");
            }
        }

        public Contractor Contractor
        {
            get
            {
                return _contractor ?? (_contractor = DbObject<Contractor>.GetOrCreate(ContractorId));
            }
            set
            {
                _contractor = value;
                ContractorId = _contractor != null ? _contractor.Id : NullId;
            }
        }

        public PurchaseDocument PurchaseDocument
        {
            get
            {
                return _purchaseDocument ?? (_purchaseDocument = DbObject<PurchaseDocument>.GetOrCreate(PurchaseDocumentId));
            }
            set
            {
                _purchaseDocument = value;
                PurchaseDocumentId = _purchaseDocument != null ? _purchaseDocument.Id : NullId;
            }
        }

        public override void Clear()
        {
            // After base.Clear, the cached objects are dropped so that the next read reloads each
            // one from its id.
            base.Clear();
            _workOrder = null;
            _workOrderLine = null;
            _workCenter = null;
            _process = null;
            _routingLine = null;
            _contractor = null;
            _purchaseDocument = null;
        }

        #region Validation

        protected override void OnBeforeSave(Result result)
        {
            // Temporary objects skip validation entirely.
            if (IsTemp)
            {
                return;
            }
            // Only a missing work order is added as an error. An empty description or a zero cost
            // is added as a warning, and the line id is not checked.
            if (WorkOrderId == ZeroId)
            {
                result.AddError("Nie wybrano Zlecenia Produkcyjnego dla usługi!");
            }
            if (string.IsNullOrEmpty(Description))
            {
                result.AddWarning("Brak opisu usługi!");
            }
            if (Cost == 0)
            {
                result.AddWarning("Brak wpisanego kosztu usługi!");
            }
        }

        #endregion

        public static IDbObjectCommand<WorkOrderService> Select(WorkOrderLine workOrderLine)
        {
            // OnLoad writes the cache fields directly instead of going through the setters. Loaded
            // rows therefore get the given line and its work order without cascading or change
            // notifications.
            return Where(wos => wos.WorkOrderLineId == workOrderLine.Id)
                .OnLoad(wos =>
                {
                    wos._workOrderLine = workOrderLine;
                    wos._workOrder = workOrderLine.WorkOrder;
                });
        }

        public static IDbObjectCommand<WorkOrderService> Select(WorkOrder workOrder)
        {
            // Only the work order is pre-filled; WorkOrderLine still loads lazily by its id.
            return Where(wos => wos.WorkOrderId == workOrder.Id)
                .OnLoad(wos =>
                {
                    wos._workOrder = workOrder;
                });
        }
    }
}
