/*
 * Stores typed, generic links between pairs of business records in the LinkedObject table, and
 * converts between the BusinessObject enum and entity classes. A static map sends each enum value
 * to the class that loads it, and a reverse map derived from it sends a class back to one enum
 * value. LinkBase holds the stored key fields (parent and child kind plus id, and optional
 * quantities), along with creation, existence checks and bulk deletion. Link is the untyped entry
 * point. Link<TParent, TChild> reads the same table but lazily loads both ends as typed objects
 * and filters queries to its own parent/child kinds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Worm;
using System.Data;
using Lorvirix.Manufacture.Business.Schedules;
using Hydra.Enova;
using Result = Worm.Result;

namespace Lorvirix.Manufacture.Business
{
    public abstract class LinkBase<T> : MRPBase<T> where T : LinkBase<T>, new()
    {
        /// <summary>
        /// Several enum values share one class (HMDocument, StoreDocumentInput and
        /// StoreDocumentOutput all map to HMDocument; both master schedule kinds to MasterSchedule;
        /// both norm kinds to Norm), so this map is many-to-one. This field must stay declared
        /// before typeObjects, because static initializers run in text order and typeObjects is
        /// built from it.
        /// </summary>
        private static readonly Dictionary<BusinessObject, Type> objectTypes = new Dictionary<BusinessObject, Type>
                                                                                   {
                                                                                       {BusinessObject.Attachment, typeof(Worm.Attachments.Attachment)},
                                                                                       {BusinessObject.BOM, typeof (BOM)},
                                                                                       {BusinessObject.BOMLine, typeof (BOMLine)},
                                                                                       {BusinessObject.Calendar, typeof(Schedules.Calendar)},
                                                                                       {BusinessObject.Component, typeof (Component)},
                                                                                       {BusinessObject.Contractor, typeof (Contractor)},
                                                                                       {BusinessObject.CalculatedBOM, typeof (CalculatedBOM)},
                                                                                       {BusinessObject.Employee, typeof (Employee)},
                                                                                       {BusinessObject.EmployeeTimeSheet, typeof (EmployeeTimeSheet)},
                                                                                       {BusinessObject.EmployeeLabor, typeof (EmployeeLabor)},
                                                                                       {BusinessObject.Event, typeof (Event)},
                                                                                       {BusinessObject.Item, typeof (Item)},
                                                                                       {BusinessObject.HMDocument, typeof (HMDocument)},
                                                                                       {BusinessObject.StoreDocumentInput, typeof(HMDocument)},
                                                                                       {BusinessObject.StoreDocumentOutput, typeof(HMDocument)},
                                                                                       {BusinessObject.HMDocumentLine, typeof (HmDocumentLine)},
                                                                                       {BusinessObject.HmDocumentLot, typeof (HMDocumentLot)},
                                                                                       {BusinessObject.LaborEvent, typeof (LaborEvent)},
                                                                                       {BusinessObject.LinkedObject, typeof(Link)},
                                                                                       {BusinessObject.Delivery, typeof (LotGroup)},
                                                                                       {BusinessObject.Machine, typeof (Machine)},
                                                                                       {BusinessObject.Manufacture, typeof (Manufacture)},
                                                                                       {BusinessObject.MasterScheduleManufacture, typeof (MasterSchedule)},
                                                                                       {BusinessObject.MasterSchedulePurchase, typeof (MasterSchedule)},
                                                                                       {BusinessObject.MasterScheduleLine, typeof (ManufactureScheduleLine)},
                                                                                       {BusinessObject.ProcessNorm, typeof (Norm)},
                                                                                       {BusinessObject.RoutingProcessNorm, typeof (Norm)},
                                                                                       {BusinessObject.PackageItem, typeof (PackageItem)},
                                                                                       {BusinessObject.Purchase, typeof (Purchase)},
                                                                                       {BusinessObject.Product, typeof (Product)},
                                                                                       {BusinessObject.Process, typeof (Process)},
                                                                                       {BusinessObject.Package, typeof (Package)},
                                                                                       {BusinessObject.Phantom, typeof (PhantomBOM)},
                                                                                       {BusinessObject.PurchaseOrder, typeof (PurchaseOrderDocument)},
                                                                                       {BusinessObject.PurchaseScheduleLine, typeof(PurchaseScheduleLine)},
                                                                                       {BusinessObject.RoutingProcess, typeof (RoutingLine)},
                                                                                       {BusinessObject.SalesOrder, typeof (SalesOrderDocument)},
                                                                                       {BusinessObject.SalesOrderLine, typeof (SalesOrderDocumentLine)},
                                                                                       {BusinessObject.Schedule, typeof (Schedule)},
                                                                                       {BusinessObject.ScheduleEvent, typeof (ScheduleEvent)},
                                                                                       {BusinessObject.ScrapType, typeof (ScrapLine)},
                                                                                       {BusinessObject.Store, typeof (Store)},
                                                                                       {BusinessObject.StoreDocument, typeof (StoreDocument)},
                                                                                       {BusinessObject.TimeSheet, typeof (TimeSheet)},
                                                                                       {BusinessObject.WorkCenter, typeof (WorkCenter)},
                                                                                       {BusinessObject.WorkOrder, typeof (WorkOrder)},
                                                                                       {BusinessObject.WorkOrderBOM, typeof (WorkOrderBOM)},
                                                                                       {BusinessObject.WorkOrderIssue, typeof (WorkOrderIssue)},
                                                                                       {BusinessObject.WorkOrderLine, typeof (WorkOrderLine)},
                                                                                       {BusinessObject.WorkOrderLabor, typeof (WorkOrderLabor)},
                                                                                       {BusinessObject.WorkOrderPurchase, typeof (WorkOrderPurchase)},
                                                                                       {BusinessObject.DocumentType, typeof (WorkOrderType)},
                                                                                   };

        /// <summary>
        /// Groups the entries by class and keeps the first enum value listed for each class, since
        /// GroupBy preserves source order. For example, typeof(HMDocument) maps back to
        /// BusinessObject.HMDocument, typeof(MasterSchedule) to MasterScheduleManufacture, and
        /// typeof(Norm) to ProcessNorm, never to the later aliases.
        /// </summary>
        private static readonly Dictionary<Type, BusinessObject> typeObjects = objectTypes.GroupBy(kv => kv.Value).ToDictionary(gkv => gkv.Key, gkv => gkv.FirstOrDefault().Key);

        [DbField(FieldFlags.Sure)]
        public BusinessObject BusinessObjectParent { get; set; }
        [DbField(FieldFlags.Sure)]
        public BusinessObject BusinessObjectChild { get; set; }
        [DbField(FieldFlags.Sure)]
        public int ParentId { get; set; }
        [DbField(FieldFlags.Sure)]
        public int ChildId { get; set; }

        /// <summary>
        /// Optional quantities with scale 6. They are not part of a link's identity: ExistsLink and
        /// Link.Get ignore them.
        /// </summary>
        [DbField(22, 6, FieldFlags.Serializable | FieldFlags.Nullable)]
        public decimal? ParentQty { get; set; }
        [DbField(22, 6, FieldFlags.Serializable | FieldFlags.Nullable)]
        public decimal? ChildQty { get; set; }

        /// <summary>
        /// Resolves a stored kind and id into a loaded object. It returns null when no table
        /// adapter exists or the load does not succeed.
        /// </summary>
        protected DbObject GetObject(BusinessObject businessObject, int objectId)
        {
            // The indexer throws for an enum value with no entry in objectTypes, such as None,
            // rather than returning null.
            var ta = Factory.GetTableAdapter(objectTypes[businessObject]);

            if (ta == null) return null;

            var obj = ta.CreateObject();

            return obj.Load(objectId).Succeed ? obj as DbObject : null;
        }

        /// <summary>
        /// Maps a class to its enum value through typeObjects. A class with no entry yields
        /// BusinessObject.None, so a link created for an unmapped class is stored with kind None.
        /// </summary>
        protected static BusinessObject GetBusinessObject<TType>()
        {
            BusinessObject result;
            return typeObjects.TryGetValue(typeof (TType), out result) ? result : BusinessObject.None;
        }

        /// <summary>
        /// Clears the temporary flag before the base save and records in IsTempNew that the object
        /// was temporary.
        /// </summary>
        public override Result Save()
        {
            if (IsTemp)
                IsTempNew = true;
            IsTemp = false;
            var result = base.Save();
            // On failure the temporary flag is restored, so a failed save leaves a previously
            // temporary object marked temporary again.
            if (result.Fail && IsTempNew)
                IsTemp = true;
            return result;
        }

        /// <summary>
        /// Builds a link of the concrete type T1 from raw kinds and ids and saves it immediately.
        /// Identical links are not checked for here; ExistsLink can be called first when uniqueness
        /// matters.
        /// </summary>
        public static Result CreateLink<T1>(BusinessObject parent, BusinessObject child, int parentId, int childId, decimal? parentQty = null, decimal? childQty = null) where T1 : LinkBase<T1>, new()
        {
            var link = new T1
                           {
                               BusinessObjectParent = parent,
                               ParentId = parentId,
                               BusinessObjectChild = child,
                               ChildId = childId,
                               ParentQty = parentQty,
                               ChildQty = childQty
                           };

            var result = link.Save();
            // Only a successful result carries the saved link in Data. A failed result is returned
            // without it.
            if(result.Succeed)
                result.Data = link;

            return result;
        }


        /// <summary>
        /// Removes every link in which the object takes part, first where it is the child and then
        /// where it is the parent. The two deletes run as separate statements.
        /// </summary>
        public static void ClearLinks(BusinessObject objectType, int objectId)
        {
            DbObject<T>.Where(link => link.BusinessObjectChild == objectType && link.ChildId == objectId)
                .Delete();

            DbObject<T>.Where(link => link.BusinessObjectParent == objectType && link.ParentId == objectId)
                .Delete();
        }

        /// <summary>
        /// Requires an exact match on all four key fields. The direction matters: a link from A to
        /// B does not satisfy a query for B to A.
        /// </summary>
        public static bool ExistsLink(BusinessObject parent, BusinessObject child, int parentId, int childId)
        {
            return DbObject<T>
                .Where(
                    lnk =>
                    lnk.BusinessObjectParent == parent && lnk.BusinessObjectChild == child && lnk.ParentId == parentId && lnk.ChildId == childId)
                .Any();
        }
    }


    /// <summary>
    /// Untyped link class. Its static helpers take the parent and child kinds either as enum values
    /// or as generic type arguments.
    /// </summary>
    [DbTable("LinkedObject")]
    public class Link : LinkBase<Link>
    {
        public static Result CreateLink(BusinessObject parent, BusinessObject child, int parentId, int childId, decimal? parentQty = null, decimal? childQty = null)
        {
            return CreateLink<Link>(parent, child, parentId, childId, parentQty, childQty);
        }

        /// <summary>
        /// Takes the kinds from the generic type arguments through the reverse map. For example,
        /// CreateLink&lt;Item, Purchase&gt;(3, 9, 1, 2) stores kinds Item and Purchase with ids 3
        /// and 9. The quantities here are required and are stored as non-null.
        /// </summary>
        public static Result CreateLink<TParent, TChild>(int parentId, int childId, decimal parentQty, decimal childQty)
            where TParent : DbObject
            where TChild : DbObject
        {
            return CreateLink<Link>(GetBusinessObject<TParent>(), GetBusinessObject<TChild>(), parentId, childId, parentQty, childQty);
        }


        /// <summary>
        /// Returns the link that matches the full four-field key, whatever its quantities.
        /// </summary>
        public static Link Get(BusinessObject parent, BusinessObject child, int parentId, int childId)
        {
            return DbObject<Link>.Get(lnk => lnk.BusinessObjectParent == parent && lnk.BusinessObjectChild == child && lnk.ParentId == parentId && lnk.ChildId == childId);
        }
    }

    /// <summary>
    /// Typed view over the same LinkedObject table. Its query helpers add a filter on the kinds
    /// that correspond to TParent and TChild.
    /// </summary>
    [DbTable("LinkedObject")]
    public class Link<TParent, TChild> : LinkBase<Link<TParent, TChild>> where TParent : DbObject where TChild : DbObject
    {
        private TParent _parent;

        public TParent Parent
        {
            // Loads the parent once and caches it. If the load fails or the loaded object is not a
            // TParent, the cast gives null, nothing is cached, and the next access tries the load
            // again. The cache is not refreshed if ParentId or BusinessObjectParent changes later.
            get { return _parent ?? (_parent = GetObject(BusinessObjectParent, ParentId) as TParent); }
        }

        private TChild _child;

        public TChild Child
        {
            // Same lazy loading and caching as Parent, applied to the child kind and id.
            get { return _child ?? (_child = GetObject(BusinessObjectChild, ChildId) as TChild); }
        }

        /// <summary>
        /// Recomputed on each access from typeObjects. TParent with no entry there gives None, and
        /// filters then match only links stored with parent kind None.
        /// </summary>
        private static BusinessObject ParentType
        {
            get
            {
                return GetBusinessObject<TParent>();
            }
        }

        private static BusinessObject ChildType
        {
            get
            {
                return GetBusinessObject<TChild>();
            }
        }

        /// <summary>
        /// Returns the links whose parent id is among parentIds, limited to links stored with this
        /// class's parent and child kinds, and loads them right away.
        /// </summary>
        public static DbSet<Link<TParent, TChild>> WhereParentIn(IEnumerable<int> parentIds)
        {
            // Reading the static properties into locals first means the filter expression captures
            // plain enum values instead of property calls.
            var childType = ChildType;
            var parentType = ParentType;

            // For example, Link<WorkOrder, Purchase>.WhereParentIn(new[] {5, 7}) keeps only rows
            // with parent kind WorkOrder and child kind Purchase that the WhereIn step selects by
            // ParentId.
            return WhereIn(l => l.ParentId, parentIds)
                .Where(l => l.BusinessObjectChild == childType && l.BusinessObjectParent == parentType)
                .Load();
        }

        /// <summary>
        /// Mirror of WhereParentIn that selects on ChildId against childIds, with the same kind
        /// filter.
        /// </summary>
        public static DbSet<Link<TParent, TChild>> WhereChildIn(IEnumerable<int> childIds)
        {
            var childType = ChildType;
            var parentType = ParentType;

            return WhereIn(l => l.ChildId, childIds)
                .Where(l => l.BusinessObjectChild == childType && l.BusinessObjectParent == parentType)
                .Load();
        }
    }
}
