/*
 * Maps rows of the CustomerOrderLink table, each tying a work order and a work order line to a
 * sales order and a sales order line, and offers static lookups between the two sides. All four
 * ids must be non-zero before save, and a new row also creates matching generic Link records.
 * Single lookups read one id column from the first matching row and fetch that object. Set lookups
 * collect the ids from all matching rows and load the objects in one query. Two helpers delete
 * rows by work order or by work order line.
 */
using System;
using System.Linq.Expressions;
using Hydra.Core;
using Hydra.Enova;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    [DbTable( @"CustomerOrderLink" )]
    public class SalesOrderLink : MRPBase<SalesOrderLink>
    {
        #region Fields

        private WorkOrder _workOrder;
        private WorkOrderLine _workOrderLine;
        private SalesOrderDocument _salesOrder;
        private SalesOrderLine _salesOrderLine;

        #endregion

        #region Properties

        [DbField( FieldFlags.NotUpdate )]
        public int WorkOrderId { get; set; }

        [DbField( "WorkOrderItemID", FieldFlags.NotUpdate )]
        public int WorkOrderLineId { get; set; }

        [DbField( "CustomerOrderID", FieldFlags.NotUpdate )]
        public int SalesOrderId { get; set; }

        [DbField( "CustomerOrderItemID", FieldFlags.NotUpdate )]
        public int SalesOrderLineId { get; set; }

        #endregion

        #region Foreign Objects

        public WorkOrder WorkOrder
        {
            get
            {
                // Each related object is fetched from its id on first access and cached.
                return _workOrder = _workOrder ?? GetOrCreate<WorkOrder>( WorkOrderId );
            }
        }

        public WorkOrderLine WorkOrderLine
        {
            get
            {
                return _workOrderLine = _workOrderLine ?? GetOrCreate<WorkOrderLine>( WorkOrderLineId );
            }
        }

        public SalesOrderDocument SalesOrder
        {
            get
            {
                return _salesOrder = _salesOrder ?? GetOrCreate<SalesOrderDocument>( SalesOrderId );
            }
        }

        public SalesOrderLine SalesOrderLine
        {
            get
            {
                return _salesOrderLine = _salesOrderLine ?? GetOrCreate<SalesOrderLine>( SalesOrderLineId );
            }
        }

        #endregion

        #region Overrided Methods

        protected override void OnBeforeSave( Result result )
        {
            // All four checks run, so every missing id is reported in one result, and link
            // creation below is skipped when any of them fails.
            if( WorkOrderId == ZeroId )
                result.AddError( "Brak wybranego Zlecenia Produkcyjnego!" );
            if( WorkOrderLineId == ZeroId )
                result.AddError( "Brak wybranej Linii Zlecenia Produkcyjnego!" );
            if( SalesOrderId == ZeroId )
                result.AddError( "Brak wybranego Zamówienia Obcego!" );
            if( SalesOrderLineId == ZeroId )
                result.AddError( "Brak wybranej Pozycji Zamówienia Obcego!" );

            // Only for a new row, a generic Link is added from the work order and from the work
            // order line to the sales order line, each only if not already present; their results
            // are appended to the save result.
            if( result.Succeed && IsNew )
            {
                if( !LinkBase<Link>.ExistsLink( BusinessObject.WorkOrder, BusinessObject.SalesOrderLine, WorkOrderId, SalesOrderLineId ) )
                    result.Append( Link.CreateLink( BusinessObject.WorkOrder, BusinessObject.SalesOrderLine, WorkOrderId, SalesOrderLineId ) );
                if( !LinkBase<Link>.ExistsLink( BusinessObject.WorkOrderLine, BusinessObject.SalesOrderLine, WorkOrderLineId, SalesOrderLineId ) )
                    result.Append( Link.CreateLink( BusinessObject.WorkOrderLine, BusinessObject.SalesOrderLine, WorkOrderLineId, SalesOrderLineId ) );
            }
        }

        #endregion

        #region Static Methods

        private static T Get<T>( Expression<Func<SalesOrderLink, bool>> predicate, Expression<Func<SalesOrderLink, int>> idField ) where T : DbObject<T>, new()
        {
            // Reads the chosen id column from the first matching row (Top 1 with no ordering, so
            // with several matches which one is returned is not fixed) and fetches the object of
            // type T with that id.
            return DbObject<T>.Get( DbObject.Where( predicate ).Top( 1 ).GetScalar<int>( idField ) );
        }

        private static DbSet<T> Load<T>( Expression<Func<SalesOrderLink, bool>> predicate, Expression<Func<SalesOrderLink, int>> idField ) where T : DbObject<T>, new()
        {
            // Collects the chosen id column from every matching row, builds the expression obj =>
            // obj.Id by reflecting the Id getter on DbObject, and loads all T rows whose Id is in
            // that list.
            var ids = DbObject.Where( predicate ).GetVector<int>( idField );
            var p = Expression.Parameter( typeof( T ), "obj" );
            return DbObject<T>.WhereIn( Expression.Lambda<Func<T,int>>( Expression.Property( p, typeof( DbObject ).GetMethod( "get_Id", new Type[] { } ) ), p ), ids ).Load();
        }

        /// <summary>
        /// Each single lookup passes Get a filter on one link column and the id column to return.
        /// </summary>
        internal static SalesOrder GetSalesOrderByWorkOrderId( int workOrderId )
        {
            return Get<SalesOrder>( lnk => lnk.WorkOrderId == workOrderId, lnk => lnk.SalesOrderId );
        }

        internal static SalesOrderLine GetSalesOrderLineByWorkOrderLineId( int workOrderLineId )
        {
            return Get<SalesOrderLine>( lnk => lnk.WorkOrderLineId == workOrderLineId, lnk => lnk.SalesOrderLineId );
        }

        internal static SalesOrderLine GetSalesOrderLineByWorkOrderId( int workOrderId )
        {
            return Get<SalesOrderLine>( lnk => lnk.WorkOrderId == workOrderId, lnk => lnk.SalesOrderLineId );
        }

        internal static WorkOrderLine GetWorkOrderLineBySalesOrderLineId( int salesOrderLineId )
        {
            return Get<WorkOrderLine>( lnk => lnk.SalesOrderLineId == salesOrderLineId, lnk => lnk.WorkOrderLineId );
        }

        internal static WorkOrderLine GetWorkOrderLineBySalesOrderId( int salesOrderId )
        {
            return Get<WorkOrderLine>( lnk => lnk.SalesOrderId == salesOrderId, lnk => lnk.WorkOrderLineId );
        }

        internal static WorkOrder GetWorkOrderBySalesOrderLineId( int salesOrderLineId )
        {
            return Get<WorkOrder>( lnk => lnk.SalesOrderLineId == salesOrderLineId, lnk => lnk.WorkOrderId );
        }

        internal static WorkOrder GetWorkOrderBySalesOrderId( int salesOrderId )
        {
            return Get<WorkOrder>( lnk => lnk.SalesOrderId == salesOrderId, lnk => lnk.WorkOrderId );
        }

        /// <summary>
        /// Set lookups pass the same pair to Load and return every matching object, not only the
        /// first.
        /// </summary>
        internal static DbSet<SalesOrderLine> GetSalesOrderLinesByWorkOrderLineId( int workOrderLineId )
        {
            return Load<SalesOrderLine>( lnk => lnk.WorkOrderLineId == workOrderLineId, lnk => lnk.SalesOrderLineId );
        }

        internal static DbSet<SalesOrderLine> GetSalesOrderLinesByWorkOrderId( int workOrderId )
        {
            return Load<SalesOrderLine>( lnk => lnk.WorkOrderId == workOrderId, lnk => lnk.SalesOrderLineId );
        }

        internal static DbSet<WorkOrderLine> GetWorkOrderLinesBySalesOrderLineId( int salesOrderLineId )
        {
            return Load<WorkOrderLine>( lnk => lnk.SalesOrderLineId == salesOrderLineId, lnk => lnk.WorkOrderLineId );
        }

        internal static DbSet<WorkOrderLine> GetWorkOrderLinesBySalesOrderId( int salesOrderId )
        {
            return Load<WorkOrderLine>( lnk => lnk.SalesOrderId == salesOrderId, lnk => lnk.WorkOrderLineId );
        }

        internal static DbSet<WorkOrder> GetWorkOrdersBySalesOrderLineId( int salesOrderLineId )
        {
            return Load<WorkOrder>( lnk => lnk.SalesOrderLineId == salesOrderLineId, lnk => lnk.WorkOrderId );
        }

        internal static DbSet<WorkOrder> GetWorkOrdersBySalesOrderId( int salesOrderId )
        {
            return Load<WorkOrder>( lnk => lnk.SalesOrderId == salesOrderId, lnk => lnk.WorkOrderId );
        }

        internal static void ClearWorkOrderLinks( int workOrderId )
        {
            // Deletes only SalesOrderLink rows for the work order; the Link records added in
            // OnBeforeSave are not touched here.
            DbObject.Where<SalesOrderLink>( lnk => lnk.WorkOrderId == workOrderId ).Delete();
        }

        internal static void ClearWorkOrderLineLinks( int workOrderLineId )
        {
            // Same deletion keyed by work order line.
            DbObject.Where<SalesOrderLink>( lnk => lnk.WorkOrderLineId == workOrderLineId ).Delete();
        }

        #endregion Static Methods
    }
}
