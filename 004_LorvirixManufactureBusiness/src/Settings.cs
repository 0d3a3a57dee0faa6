/*
 * Gives typed access to the manufacture module's key/value settings. Most properties read or write
 * a single string key through the base Get/Set. Store, document-definition and work-order-state
 * lists are saved as semicolon-separated id strings. They are exposed as DbSet collections that
 * are built on first read and then cached in private fields. Assigning one of these sets writes
 * its key at once, and the BeforeSave override writes all four lists again through SetIds. Save
 * ends by asking ManufactureModule to reload its settings, and a few other values (calendar,
 * expression evaluator, revisable adapters) are also cached for the lifetime of the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hydra.Enova;
using Worm;
using Worm.Settings;
using Worm.Ui.Core;
using System.ComponentModel;
using System.Reflection;
using Lorvirix.Manufacture.Business.Schedules;
using Calendar = Lorvirix.Manufacture.Business.Schedules.Calendar;

namespace Lorvirix.Manufacture.Business
{
    /// <summary>
    /// Each instance holds its own caches for the list-valued settings. Two instances over the same
    /// dictionary can therefore show different lists if one of them changed a list after the other
    /// had already read it.
    /// </summary>
    public sealed class Settings : Worm.Ui.Core.Settings
    {
        /// <summary>
        /// Stays null until ProductStores is first read or assigned; after that it is never
        /// refreshed from the dictionary.
        /// </summary>
        private DbSet<Store> _productStores;
        public DbSet<Store> ProductStores
        {
            get
            {
                // The key is read only while the cache is empty. After assigning null, the next
                // read therefore rebuilds the set from whatever SetIds last wrote (an empty string
                // gives an empty set).
                if (_productStores == null)
                {
                    string sStores = Get<string>("Store.ProductStores");
                    _productStores = new DbSet<Store>(GetObjects<Store>(sStores), null);
                }
                return _productStores;
            }
            // The cache is replaced before SetProductStores runs, because SetProductStores reads
            // the set back through this same getter to serialise it.
            set { _productStores = value; SetProductStores(); }
        }

        private DbSet<Store> _componentStores;
        public DbSet<Store> ComponentStores
        {
            get
            {
                if (_componentStores == null)
                {
                    string sStores = Get<string>("Store.ComponentStores");
                    _componentStores = new DbSet<Store>(GetObjects<Store>(sStores), null);
                }
                return _componentStores;
            }
            // As with ProductStores, the field is replaced first so that SetComponentStores
            // serialises the new set rather than the old cached one.
            set { _componentStores = value; SetComponentStores(); }
        }

        /// <summary>
        /// Only the Dictionary is taken from the given settings. All lazily cached fields start
        /// null, so lists and the calendar are loaded fresh from that dictionary when first read.
        /// </summary>
        public Settings(Worm.Ui.Core.Settings settings)
        {
            this.Dictionary = settings.Dictionary;
        }

        /// <summary>
        /// Leaves Dictionary as the base class sets it; no setting is read until a property is
        /// accessed.
        /// </summary>
        public Settings()
        {
        }

        #region GetObjects

        /// <summary>
        /// Turns a stored id string into database objects. A null string is treated as empty, and
        /// RemoveEmptyEntries drops the gaps, so "3;;7;" yields the ids 3 and 7. Convert.ToInt32
        /// throws FormatException on a non-numeric entry such as "a". Ids for which
        /// DbObject&lt;T&gt;.Get returns null are filtered out rather than yielding null elements.
        /// The query is deferred, so the lookups happen whenever the result is enumerated.
        /// </summary>
        private static IEnumerable<T> GetObjects<T>(string ids) where T : DbObject<T>, IDbObject, new()
        {
            return (ids ?? "")
                    .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Where(sid => !string.IsNullOrEmpty(sid))
                    .Select(sid => DbObject<T>.Get(Convert.ToInt32(sid)))
                    .Where(dbo => dbo != null);
        }

        /// <summary>
        /// This is the inverse of GetObjects. Objects with ids 3 and 7 become "3;7", an empty
        /// sequence becomes an empty string, and a null sequence is stored as "".
        /// </summary>
        private void SetIds<T>(IEnumerable<T> objects, string key) where T : DbObject<T>, new()
        {
            Set(key, objects != null ? String.Join(";", objects.Select(store => store.Id)) : "");
        }

        /// <summary>
        /// Unlike GetObjects, this reader skips any entry that int.TryParse rejects instead of
        /// throwing. For example, "2;x;5" yields 2 and 5, and a null or empty value yields nothing.
        /// Being an iterator, it reads the key again on every enumeration.
        /// </summary>
        private IEnumerable<int> GetIds(string key)
        {
            string str = Get<string>(key);
            if (string.IsNullOrEmpty(str))
            {
                yield break;
            }
            foreach (var s in str.Split(new[] { ';' }))
            {
                int id;
                if (int.TryParse(s, out id))
                    yield return id;
            }
        }

        #endregion

        /// <summary>
        /// Serialises ProductStores through its getter, so the stored string is reloaded from the
        /// key first if the cache is empty.
        /// </summary>
        private void SetProductStores()
        {
            SetIds(ProductStores, "Store.ProductStores");
        }

        /// <summary>
        /// Writes both work-order-state lists as id strings via SetIds, overwriting whatever format
        /// their property setters stored.
        /// </summary>
        private void SetWorkOrderStates()
        {
            SetIds(UsePurchaseWorkOrderStates, "MRP.ManufacturePurchaseWorkOrderStates");
            SetIds(WorkOrderLaborBlockedWorkOrderStates, "WorkOrder.Labor.BlockedWorkOrderStates");
        }
        #region SettingFileds

        #region WorkOrder

        #region Store

        public Store DefaultWorkOutputStore
        {
            get { return base.Get<Store>("Work.DefaultWorkOutputStore"); }
            set { base.Set("Work.DefaultWorkOutputStore", value); }
        }

        public Hydra.Enova.DocumentDef DefaultWorkOutputDocumentDef
        {
            get { return base.Get<Hydra.Enova.DocumentDef>("Work.DefaultWorkOutputDocumentDef"); }
            set { base.Set("Work.DefaultWorkOutputDocumentDef", value); }
        }

        public Store DefaultWorkInputStore
        {
            get { return base.Get<Store>("Work.DefaultWorkInputStore"); }
            set { base.Set("Work.DefaultWorkInputStore", value); }
        }

        public Hydra.Enova.DocumentDef DefaultWorkInputDocumentDef
        {
            get { return base.Get<Hydra.Enova.DocumentDef>("Work.DefaultWorkInputDocumentDef"); }
            set { base.Set("Work.DefaultWorkInputDocumentDef", value); }
        }

        /// <summary>
        /// Like most flags below, this is a plain bool key; base.Get&lt;bool&gt; supplies the value
        /// when the key is absent, and the setter writes straight into the dictionary.
        /// </summary>
        public bool GetSubmanufacturesInMoveInProgress
        {
            get { return base.Get<bool>("Work.GetSubmanufacturesInMoveInProgress"); }
            set { base.Set("Work.GetSubmanufacturesInMoveInProgress", value); }
        }

        #endregion

        #region PurchaseOrder

        public Hydra.Enova.DocumentDef DefaultPurchaseOrderDocumentDef
        {
            get { return base.Get<Hydra.Enova.DocumentDef>("MRP.DefaultPurchaseOrderDocumentDef"); }
            set { base.Set("MRP.DefaultPurchaseOrderDocumentDef", value); }
        }

        /// <summary>
        /// Typed settings such as this document state and the enum-valued ones further down are
        /// stored and converted entirely by the base Get/Set; this class adds no validation of the
        /// values.
        /// </summary>
        public DocumentState PurchaseOrderDocumentState
        {
            get { return base.Get<DocumentState>("MRP.PurchaseOrderDocumentState"); }
            set { base.Set("MRP.PurchaseOrderDocumentState", value); }
        }

        public PurchaseRequiredDate DefaultPurchaseRequiredDate
        {
            get { return base.Get<PurchaseRequiredDate>("MRP.DefaultPurchaseRequiredDate"); }
            set { base.Set("MRP.DefaultPurchaseRequiredDate", value); }
        }

        #endregion

        #region Issue

        public bool UseDefaultStoreToIssue
        {
            get { return base.Get<bool>("WorkOrder.UseDefaultStoreToIssue"); }
            set { base.Set("WorkOrder.UseDefaultStoreToIssue", value); }
        }

        #endregion

        #region Enova

        public bool UseArticleClasification
        {
            get { return base.Get<bool>("System.UseArticleClasification"); }
            set { base.Set("System.UseArticleClasification", value); }
        }

        public bool UseNotification
        {
            get { return base.Get<bool>("System.UseNotification"); }
            set { base.Set("System.UseNotification", value); }
        }


        #endregion

        #endregion

        #region Purchase

        public bool AutoAddSubManufactureToPlan
        {
            get { return base.Get<bool>("MRP.AutoAddSubManufactureToPlan"); }
            set { base.Set("MRP.AutoAddSubManufactureToPlan", value); }
        }

        public bool AutoAddSubManufactureToMasterSchedule
        {
            get { return base.Get<bool>("MRP.AutoAddSubManufactureToMasterSchedule"); }
            set { base.Set("MRP.AutoAddSubManufactureToMasterSchedule", value); }
        }

        public bool AddWorkOrderLineToManufacture
        {
            get { return base.Get<bool>("WorkOrder.AddWorkOrderLineToManufacture"); }
            set { base.Set("WorkOrder.AddWorkOrderLineToManufacture", value); }
        }

        public bool DeleteWorkOrderWithManufacture
        {
            get { return base.Get<bool>("MRP.DeleteWorkOrderWithManufacture"); }
            set { base.Set("MRP.DeleteWorkOrderWithManufacture", value); }
        }

        public ProductGroupingMethod AddToManufactureGroupingMethod
        {
            get { return base.Get<ProductGroupingMethod>("MRP.AddToManufactureGroupingMethod"); }
            set { base.Set("MRP.AddToManufactureGroupingMethod", value); }
        }

        public bool PurchaseScheduleAllBomLevels
        {
            get { return base.Get<bool>("PurchaseSchedule.AllBomLevels"); }
            set { base.Set("PurchaseSchedule.AllBomLevels", value); }
        }

        public bool PurchaseScheduleWhenProductToDoZero
        {
            get { return base.Get<bool>("PurchaseSchedule.WhenProductToDoZero"); }
            set { base.Set("PurchaseSchedule.WhenProductToDoZero", value); }
        }

        /// <summary>
        /// This is an inverted view of the same key as PurchaseScheduleWhenProductToDoZero, not a
        /// separate setting. Setting it to true stores false under
        /// "PurchaseSchedule.WhenProductToDoZero", and reading it then returns true.
        /// </summary>
        public bool RemovePurchaseScheduleWhenProductToDoZero
        {
            get { return !PurchaseScheduleWhenProductToDoZero; }
            set { PurchaseScheduleWhenProductToDoZero = !value; }
        }

        public bool UpdateComponentFromMasterSchedule
        {
            get { return base.Get<bool>("Purchase.UpdateComponentFromMasterSchedule"); }
            set { base.Set("Purchase.UpdateComponentFromMasterSchedule", value); }
        }

        public bool UpdateComponentFromPurchaseScheduleLine
        {
            get { return base.Get<bool>("Purchase.UpdateComponentFromPurchaseScheduleLine"); }
            set { base.Set("Purchase.UpdateComponentFromPurchaseScheduleLine", value); }
        }

        public bool RoundManufactureToBatchSize
        {
            get { return base.Get<bool>("MRP.RoundManufactureToBatchSize"); }
            set { base.Set("MRP.RoundManufactureToBatchSize", value); }
        }

        public bool RoundSubManufactureToBatchSize
        {
            get { return base.Get<bool>("Purchase.RoundSubManufactureToBatchSize"); }
            set { base.Set("Purchase.RoundSubManufactureToBatchSize", value); }
        }

        public bool AllStores
        {
            get { return base.Get<bool>("Purchase.AllStores"); }
            set { base.Set("Purchase.AllStores", value); }
        }

        #endregion

        #region Issue

        public bool WorkOrderIssueInput
        {
            get { return base.Get<bool>("WorkOrder.Issue.Input"); }
            set { base.Set("WorkOrder.Issue.Input", value); }
        }

        public bool WorkOrderIssueOutput
        {
            get { return base.Get<bool>("WorkOrder.Issue.Output"); }
            set { base.Set("WorkOrder.Issue.Output", value); }
        }

        public bool WorkOrderIssueShowWindow
        {
            get { return base.Get<bool>("WorkOrder.Issue.ShowWindow"); }
            set { base.Set("WorkOrder.Issue.ShowWindow", value); }
        }

        public bool IssueDocumentsImmediately
        {
            get { return base.Get<bool>("System.IssueDocumentsImmediately"); }
            set { base.Set("System.IssueDocumentsImmediately", value); }
        }

        public bool AddScrapToIssueQty
        {
            get { return base.Get<bool>("WorkOrder.Issue.AddScrapToIssueQty"); }
            set { base.Set("WorkOrder.Issue.AddScrapToIssueQty", value); }
        }

        public bool WorkOrderIssueCloseNotIssueInput
        {
            get { return base.Get<bool>("WorkOrder.Issue.CloseNotIssueInput"); }
            set { base.Set("WorkOrder.Issue.CloseNotIssueInput", value); }
        }

        public bool WorkOrderIssueSetCostAfterIssue
        {
            get { return base.Get<bool>("WorkOrder.Issue.SetCostAfterIssue"); }
            set { base.Set("WorkOrder.Issue.SetCostAfterIssue", value); }
        }

        public WorkOrderIssueOutputDocumentType WorkOrderIssueOutputDocumentType
        {
            get { return base.Get<WorkOrderIssueOutputDocumentType>("WorkOrder.Issue.OutputDocument.Type"); }
            set { base.Set("WorkOrder.Issue.OutputDocument.Type", value); }
        }

        /// <summary>
        /// This is a free-form string template; it is neither parsed nor checked when it is set.
        /// </summary>
        public string WorkOrderIssueOutputDocumentLotTemplate
        {
            get { return base.Get<string>("WorkOrder.Issue.OutputDocument.Lot.Template"); }
            set { base.Set("WorkOrder.Issue.OutputDocument.Lot.Template", value); }
        }

        public bool WorkOrderIssueVerifyLot
        {
            get { return base.Get<bool>("WorkOrder.Issue.VerifyLot"); }
            set { base.Set("WorkOrder.Issue.VerifyLot", value); }
        }

        /// <summary>
        /// Unlike its neighbours, this key has no group prefix; it is stored as
        /// "ItemImportFieldName" exactly.
        /// </summary>
        public string ItemImportFieldName
        {
            get { return base.Get<string>("ItemImportFieldName"); }
            set { base.Set("ItemImportFieldName", value); }
        }

        public ChoiceOption WorkOrderIssueOverproductionBehavior
        {
            get { return base.Get<ChoiceOption>("WorkOrder.Issue.Overproduction.Behavior"); }
            set { base.Set("WorkOrder.Issue.Overproduction.Behavior", value); }
        }

        public ChoiceOption WorkOrderIssueChooseNotAcceptedLotBehavior
        {
            get { return base.Get<ChoiceOption>("WorkOrder.Issue.ChooseNotAcceptedLot.Behavior"); }
            set { base.Set("WorkOrder.Issue.ChooseNotAcceptedLot.Behavior", value); }
        }

        public bool WorkOrderIssueGroupLotByShortcut
        {
            get { return base.Get<bool>("WorkOrder.Issue.GroupLotByShortcut"); }
            set { base.Set("WorkOrder.Issue.GroupLotByShortcut", value); }
        }

        #endregion

        /// <summary>
        /// The property name and the key differ: the value lives under "WorkOrder.Generating.Type".
        /// </summary>
        public WorkOrderGenerateType WorkOrderGenareteType
        {
            get { return base.Get<WorkOrderGenerateType>("WorkOrder.Generating.Type"); }
            set { base.Set("WorkOrder.Generating.Type", value); }
        }

        public bool UseWorkOrderSeriesNumber
        {
            get { return base.Get<bool>("WorkOrder.UseWorkOrderSeriesNumber"); }
            set { base.Set("WorkOrder.UseWorkOrderSeriesNumber", value); }
        }

        /// <summary>
        /// The value is only stored here; nothing in this class increments it, so callers that hand
        /// out series numbers must read it, advance it and save.
        /// </summary>
        public int WorkOrderLastSeriesNumber
        {
            get { return base.Get<int>("WorkOrder.LastSeriesNumber"); }
            set { base.Set("WorkOrder.LastSeriesNumber", value); }
        }

        public bool SetEstimatedCost
        {
            get { return base.Get<bool>("System.SetEstimatedCost"); }
            set { base.Set("System.SetEstimatedCost", value); }
        }


        /// <summary>
        /// These three flags bypass the dictionary behind base Get/Set. They go through
        /// Setting.GetValue and Setting.SetValue with an explicit default of false, so a missing
        /// key reads as false.
        /// </summary>
        public bool WorkOrderCustomStateCreated
        {
            get { return Setting.GetValue<bool>("System.WorkOrderCustomStateCreated",false); }
            set { Setting.SetValue("System.WorkOrderCustomStateCreated", value); }
        }

        public bool DefaultEventsCreated
        {
            get { return Setting.GetValue<bool>("System.DefaultEventsCreated", false); }
            set { Setting.SetValue("System.DefaultEventsCreated", value); }
        }

        public bool DefaultTemplateCreated
        {
            get {return Setting.GetValue<bool>("System.DefaultTemplateCreated", false); }
            set { Setting.SetValue("System.DefaultTemplateCreated", value); }
        }

        public bool SetBOMToManufactureSchedule
        {
            get { return base.Get<bool>("System.SetBOMToManufactureSchedule"); }
            set { base.Set("System.SetBOMToManufactureSchedule", value); }
        }

        #region Work Orders

        public bool AutoCloseSubWorkOrders
        {
            get { return base.Get<bool>("WorkOrder.AutoCloseSubWorkOrders"); }
            set { base.Set("WorkOrder.AutoCloseSubWorkOrders", value); }
        }

        public bool AutoCancelSubWorkOrders
        {
            get { return base.Get<bool>("WorkOrder.AutoCancelSubWorkOrders"); }
            set { base.Set("WorkOrder.AutoCancelSubWorkOrders", value); }
        }

        public bool AutoDeleteSubWorkOrders
        {
            get { return base.Get<bool>("WorkOrder.AutoDeleteSubWorkOrders"); }
            set { base.Set("WorkOrder.AutoDeleteSubWorkOrders", value); }
        }

        public WorkOrderType DefaultWorkOrderType
        {
            get { return base.Get<WorkOrderType>("WorkOrder.DefaultWorkOrderType"); }
            // A null assignment is replaced by a new WorkOrderType, so the stored value is never
            // null when set through this property.
            set { base.Set("WorkOrder.DefaultWorkOrderType", value ?? new WorkOrderType()); }
        }

        public bool UseMultiLevelBOM
        {
            get { return base.Get<bool>("BOM.UseMultiLevelBOM"); }
            set { base.Set("BOM.UseMultiLevelBOM", value); }
        }

        public bool SaveWorkOrderBomTreeLines
        {
            get { return base.Get<bool>("BOM.SaveWorkOrderBomTreeLines"); }
            set { base.Set("BOM.SaveWorkOrderBomTreeLines", value); }
        }

        public BOMLinePrice BOMLinePriceType
        {
            get { return base.Get<BOMLinePrice>("BOM.BOMLinePriceType"); }
            set { base.Set("BOM.BOMLinePriceType", value); }
        }

        public string BOMLinePriceName
        {
            get { return base.Get<string>("BOM.BOMLinePriceName"); }
            set { base.Set("BOM.BOMLinePriceName", value); }
        }

        #endregion

        #endregion

        #region MRP

        public bool UseSubManufactureWorkOrderQty
        {
            get { return base.Get<bool>("MRP.UseSubManufactureWorkOrderQty"); }
            set { base.Set("MRP.UseSubManufactureWorkOrderQty", value); }
        }

        /// <summary>
        /// An int key, read as whatever base.Get&lt;int&gt; returns; no range is enforced here.
        /// </summary>
        public int CreateSubManufactureMaxLevel
        {
            get { return base.Get<int>("MRP.CreateSubManufactureMaxLevel"); }
            set { base.Set("MRP.CreateSubManufactureMaxLevel", value); }
        }

        public bool UseSubManufactureStockQty
        {
            get { return base.Get<bool>("MRP.UseSubManufactureStockQty"); }
            set { base.Set("MRP.UseSubManufactureStockQty", value); }
        }

        public bool UseManufacturePurchaseOrderQty
        {
            get { return base.Get<bool>("MRP.UseManufacturePurchaseOrderQty"); }
            set { base.Set("MRP.UseManufacturePurchaseOrderQty", value); }
        }

        public bool StockQtyUseIssueWithoutDocument
        {
            get { return base.Get<bool>("Item.StockQtyUseIssueWithoutDocument"); }
            set { base.Set("Item.StockQtyUseIssueWithoutDocument", value); }
        }

        public bool ItemUseArticleSupplier
        {
            get { return base.Get<bool>("Item.UseArticleSupplier"); }
            set { base.Set("Item.UseArticleSupplier", value); }
        }

        #endregion

        #region PurchaseRequisition

        public bool GroupManufacturePurchaseLines
        {
            get { return base.Get<bool>("MRP.GroupManufacturePurchaseLines"); }
            set { base.Set("MRP.GroupManufacturePurchaseLines", value); }
        }

        public bool GroupSubManufactureLines
        {
            get { return base.Get<bool>("MRP.GroupSubManufactureLines"); }
            set { base.Set("MRP.GroupSubManufactureLines", value); }
        }

        #endregion

        #region WorkOrderLine

        public bool WorkOrderLineDivideByBatch
        {
            get { return base.Get<bool>("WorkOrderLine.DivideByBatch"); }
            set { base.Set("WorkOrderLine.DivideByBatch", value); }
        }

        public bool WorkOrderLineRoundtoBatchSize
        {
            get { return base.Get<bool>("WorkOrderLine.RoundtoBatchSize"); }
            set { base.Set("WorkOrderLine.RoundtoBatchSize", value); }
        }

        public string SalesOrderQtyExpr
        {
            get { return base.Get<string>("WorkOrderLine.SalesOrderQtyExpr"); }
            set { base.Set("WorkOrderLine.SalesOrderQtyExpr", value); }
        }

        /// <summary>
        /// Remains null while SalesOrderQtyExpr is empty or whitespace, so each read re-checks the
        /// expression until one is set.
        /// </summary>
        private UiExpressionEvaluator _salesOrderQtyEvaluator;
        public UiExpressionEvaluator SalesOrderQtyEvaluator
        {
            // The evaluator is built against the property descriptors of SalesOrderLine, so the
            // expression can refer to that type's properties. Once built, it is kept. Changing
            // SalesOrderQtyExpr later on the same instance does not rebuild it, and the old
            // expression keeps being evaluated.
            get { return _salesOrderQtyEvaluator ?? (_salesOrderQtyEvaluator = string.IsNullOrWhiteSpace(SalesOrderQtyExpr) ? null : new UiExpressionEvaluator(TypeDescriptor.GetProperties(typeof(SalesOrderLine)), this.SalesOrderQtyExpr)); }
        }

        #endregion

        #region MasterSchedule

        public bool UseCalculatedBomInMasterSchedule
        {
            get { return base.Get<bool>("MRP.UseCalculatedBomInMasterSchedule"); }
            set { base.Set("MRP.UseCalculatedBomInMasterSchedule", value); }
        }

        public bool CalculateMasterScheduleToDoQtyOnSave
        {
            get { return base.Get<bool>("MRP.CalculateMasterScheduleToDoQtyOnSave"); }
            set { base.Set("MRP.CalculateMasterScheduleToDoQtyOnSave", value); }
        }

        /// <summary>
        /// Caches the calendar after the first non-null read; if the stored value comes back null,
        /// the dictionary is queried again on every access.
        /// </summary>
        Calendar scheduleDefaultCalendar;
        public Calendar ScheduleDefaultCalendar
        {
            get { return scheduleDefaultCalendar ?? (scheduleDefaultCalendar = base.Get<Calendar>("MRP.ScheduleDefaultCalendar")); }
            set
            {
                // The cache is updated before writing, so a later read returns this exact object
                // rather than reloading it from the dictionary.
                scheduleDefaultCalendar = value;
                base.Set("MRP.ScheduleDefaultCalendar", scheduleDefaultCalendar);
            }
        }

        /// <summary>
        /// The start and end dates are independent keys; this class does not check that the start
        /// comes before the end.
        /// </summary>
        public DateTime ScheduleStartDate
        {
            get { return base.Get<DateTime>("MRP.ScheduleStartDate"); }
            set { base.Set("MRP.ScheduleStartDate", value); }
        }

        public DateTime ScheduleEndDate
        {
            get { return base.Get<DateTime>("MRP.ScheduleEndDate"); }
            set { base.Set("MRP.ScheduleEndDate", value); }
        }

        #endregion

        #region Serial numbers

        /// <summary>
        /// A long key holding the last issued serial number; as with the series number, advancing
        /// it is left to callers.
        /// </summary>
        public long LastSerialNumber
        {
            get { return base.Get<long>("Serial.LastNumber"); }
            set { base.Set("Serial.LastNumber", value); }
        }

        public SerialNumerationType SerialNumerationType
        {
            get { return base.Get<SerialNumerationType>("Serial.NumerationType"); }
            set { base.Set("Serial.NumerationType", value); }
        }

        public string SerialDefaultFormat
        {
            get { return base.Get<string>("Serial.DefaultFormat"); }
            set { base.Set("Serial.DefaultFormat", value); }
        }

        public ChoiceOption SerialBomLineNotMatchBehavior
        {
            get { return base.Get<ChoiceOption>("Serial.BomLineNotMatch.Behavior"); }
            set { base.Set("Serial.BomLineNotMatch.Behavior", value); }
        }

        #endregion

        #region UseBufferedSalesOrderIssue

        public bool UseBufferedSalesOrderIssue
        {
            get { return base.Get<bool>("MRP.UseBufferedSalesOrderIssue"); }
            set { base.Set("MRP.UseBufferedSalesOrderIssue", value); }
        }

        #endregion

        public bool ShowManuallyIssueSalesOrder
        {
            get { return base.Get<bool>("MRP.ShowManuallyIssueSalesOrder"); }
            set { base.Set("MRP.ShowManuallyIssueSalesOrder", value); }
        }

        public bool AllowAddWorkOrderToManyPurchases
        {
            get { return base.Get<bool>("WorkOrderPurchase.AllowAddWorkOrderToManyPurchases"); }
            set { base.Set("WorkOrderPurchase.AllowAddWorkOrderToManyPurchases", value); }
        }

        public string ArticleBasePriceDef
        {
            get { return base.Get<string>("System.ArticleBasePriceDef"); }
            set { base.Set("System.ArticleBasePriceDef", value); }
        }

        public string ArticlePurchasePriceDef
        {
            get { return base.Get<string>("System.ArticlePurchasePriceDef"); }
            set { base.Set("System.ArticlePurchasePriceDef", value); }
        }

        /// <summary>
        /// Serialises ComponentStores by id, loading the set from its key first if it has not been
        /// read yet.
        /// </summary>
        private void SetComponentStores()
        {
            SetIds(ComponentStores, "Store.ComponentStores");
        }

        /// <summary>
        /// This is a lazily built cache for the sales-order document definitions, following the
        /// same pattern as the store sets.
        /// </summary>
        private DbSet<DocumentDef> _salesOrdersDocumentDefs;

        public DbSet<DocumentDef> SalesOrdersDocumentDefs
        {
            get
            {
                if (_salesOrdersDocumentDefs == null)
                {
                    string sDocDefs = Get<string>("MRP.SalesOrdersDocumentDefs");
                    // GetObjects applies here, so a stored value such as "4;9" becomes the two
                    // DocumentDef objects whose ids are 4 and 9, with unknown ids dropped.
                    _salesOrdersDocumentDefs = new DbSet<DocumentDef>(GetObjects<DocumentDef>(sDocDefs), null);
                }
                return _salesOrdersDocumentDefs;
            }
            // The cache is replaced first, so that SetSalesOrdersDocumentDefs reads back the new
            // set.
            set { _salesOrdersDocumentDefs = value; SetSalesOrdersDocumentDefs(); }
        }

        public IEnumerable<string> SalesOrdersDefsShortcuts
        {
            // This is a deferred projection over the cached set, so each enumeration reflects
            // whatever set is cached at that moment.
            get { return SalesOrdersDocumentDefs.Select(dd => dd.Shortcut); }
        }
        
        /// <summary>
        /// Writes the document-definition ids under "MRP.SalesOrdersDocumentDefs"; it is called by
        /// the setter and again by BeforeSave.
        /// </summary>
        private void SetSalesOrdersDocumentDefs()
        {
            SetIds(SalesOrdersDocumentDefs, "MRP.SalesOrdersDocumentDefs");
        }
        private DbSet<PurchaseWorkOrderState> _usePurchaseWorkOrderStates;
        public DbSet<PurchaseWorkOrderState> UsePurchaseWorkOrderStates
        {
            get
            {
                // Filters the fixed PurchaseWorkOrderState.Items list by the stored ids. GetIds
                // sits inside the lambda, so the key is re-read and re-parsed for every candidate
                // item while the set is being built. Items whose Id is not listed are excluded,
                // and stored ids with no matching item are ignored.
                return _usePurchaseWorkOrderStates ?? (_usePurchaseWorkOrderStates = new DbSet<PurchaseWorkOrderState>(PurchaseWorkOrderState.Items.Where(it => GetIds("MRP.ManufacturePurchaseWorkOrderStates")
                    .Contains(it.Id)), null));
            }
            set
            {
                _usePurchaseWorkOrderStates = value;
                // This setter writes each state's Shortcut, joined with semicolons.
                // SetWorkOrderStates, called from BeforeSave, later overwrites the same key with
                // numeric ids through SetIds.
                Set("MRP.ManufacturePurchaseWorkOrderStates", string.Join(";", _usePurchaseWorkOrderStates.Select(v => v.Shortcut)));
            }
        }

        private DbSet<ChoosableWorkOrderState> _workOrderLaborBlockedWorkOrderStates;
        public DbSet<ChoosableWorkOrderState> WorkOrderLaborBlockedWorkOrderStates
        {
            get
            {
                // This getter is built the same way as UsePurchaseWorkOrderStates, over
                // ChoosableWorkOrderState.Items and the "WorkOrder.Labor.BlockedWorkOrderStates"
                // key, which is read again for each candidate item.
                return _workOrderLaborBlockedWorkOrderStates ?? (_workOrderLaborBlockedWorkOrderStates = new DbSet<ChoosableWorkOrderState>(ChoosableWorkOrderState.Items.Where(
                    it => GetIds("WorkOrder.Labor.BlockedWorkOrderStates").Contains(it.Id)), null));
            }
            set
            {
                _workOrderLaborBlockedWorkOrderStates = value;
                // The states are joined using their own string form. BeforeSave later rewrites
                // this key as ids via SetIds through SetWorkOrderStates.
                Set("WorkOrder.Labor.BlockedWorkOrderStates", string.Join(";", _workOrderLaborBlockedWorkOrderStates.Select(v => v)));
            }
        }

        /// <summary>
        /// Caches the filtered adapter list on first read, so adapters registered after that are
        /// not included for this instance.
        /// </summary>
        private RevisableAdapter[] _revisableAdapters;
        public RevisableAdapter[] RevisableAdapters
        {
            get
            {
                // Keeps only registered adapters that are not read-only and whose ObjectType
                // implements Worm.Revisions.IRevisable. Each is wrapped in a RevisableAdapter
                // bound to this object's Dictionary.
                return _revisableAdapters ?? (_revisableAdapters = Factory.RegisteredAdapters
                    .Where(adp => !adp.IsReadOnly && typeof(Worm.Revisions.IRevisable).IsAssignableFrom(adp.ObjectType))
                    .Select(ta => new RevisableAdapter(Dictionary, ta))
                    .ToArray());
            }
        }

        /// <summary>
        /// The reload runs only after base.Save returns, and it runs whatever the returned Result
        /// holds. If base.Save throws, no reload happens.
        /// </summary>
        public override Result Save()
        {
            var result = base.Save();
            ManufactureModule.ReloadSettings();
            return result;
        }

        /// <summary>
        /// Writes all four list-valued settings back to their keys as semicolon-separated ids. Each
        /// call goes through its property getter, so a list never read on this instance is first
        /// loaded from its key and then written back in id form. Lists assigned through their
        /// setters are written again from the cached sets.
        /// </summary>
        public override void BeforeSave()
        {
            SetComponentStores();
            SetProductStores();
            SetWorkOrderStates();
            SetSalesOrdersDocumentDefs();
        }
    }
}
