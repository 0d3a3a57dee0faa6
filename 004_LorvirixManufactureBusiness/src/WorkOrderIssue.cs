#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Hydra.Core;
using Hydra.Enova;
using Worm;
using Worm.Attachments;
using Worm.Authentication;

#endregion

namespace Lorvirix.Manufacture.Business
{
    /// <summary>
    /// Rozliczenie zlecenia to ceche zestawiająca ilości oraz wartości surowców zużytych do produkcji danego indeksu i cechę produkowanego indeksu datą oraz numerze seryjnym
    /// </summary>
    [Serializable]
    [DbTable("WorkOrderIssue")]
    [XmlInclude(typeof(Item))]
    [Permission(1014)]
    public class WorkOrderIssue : MRPUnitBase<WorkOrderIssue>
    {
        #region Constructors

        /// <summary>
        /// Tworzy nowa instancję rozliczenia zlecenia
        /// </summary>
        public WorkOrderIssue()
        {
            // New settlements are dated with the database server time instead of the local clock.
            IssueDate = Factory.DbNow;
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Daje informację ile danego towaru znajduje się w kolejce do wydania. 
        /// </summary>
        /// <param name="articleId">Towar, który ma się znaleźć na liście</param>
        /// <param name="storeId">Magazyn, na którym ma się znajdować towar</param>
        /// <param name="lot">Partia, która ma się znaleźć na liście</param>
        /// <returns></returns>
        public static double InQueueQty(int articleId, int storeId, LotGroup lot)
        {

            // Queued settlements are those not yet linked to a stock document (StoreDocumentId 0).
            // Their lot issues for the given lot are summed. All matching rows are loaded into
            // memory before filtering by lot.
            return (double)WorkOrderIssue.Where(
                iss => iss.Item.ArticleId == articleId && iss.StoreId == storeId && iss.StoreDocumentId == 0
            ).Load().SelectMany(
                iss => iss.LotIssues.Where(li => li.LotGroup.Id == lot.Id)
            ).Sum(iss => iss.Quantity);
        }

        /// <summary>
        /// Zwraca iterator na wszystkie rozliczenia for DbObject WorkOrderLine
        /// </summary>
        /// <param name="workOrderLine"></param>
        /// <returns></returns>
        public static IDbObjectCommand<WorkOrderIssue> Select(WorkOrderLine workOrderLine)
        {
            // A null line yields an empty command instead of a query. Loaded records get the line
            // and its order already filled in, which saves a lookup for each record.
            return workOrderLine == null
                ? None()
                : Where(iss => iss.WorkOrderLineId == workOrderLine.Id).OnLoad(iss =>
                {
                    iss._workorderline = workOrderLine;
                    iss._workorder = workOrderLine.WorkOrder;
                });
        }

        /// <summary>
        /// Zwraca iterator na wszystkie rozliczenia for workOrder
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        public static IDbObjectCommand<WorkOrderIssue> Select(WorkOrder workOrder)
        {
            // Unlike the line overload, a null workOrder is not handled here.
            return Where(iss => iss.WorkOrderId == workOrder.Id).OnLoad(iss => iss._workorder = workOrder);
        }

        /// <summary>
        /// Ładuje rozliczenia dla DbObject WorkOrderLine
        /// </summary>
        /// <param name="workOrderLine"></param>
        /// <returns></returns>
        internal static DbSet<WorkOrderIssue> Load(WorkOrderLine workOrderLine)
        {
            return Select(workOrderLine).Load();
        }

        /// <summary>
        ///  Ładuje rozliczenia dla Item
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static DbSet<WorkOrderIssue> Load(IItem item)
        {
            return Where(m => m.ItemId == item.Id).Load();
        }

        /// <summary>
        /// Zwraca iterator na wszystkie rozliczenia dla DbObject BOMLine
        /// </summary>
        /// <param name="bomLine"></param>
        /// <returns></returns>
        public static DbSet<WorkOrderIssue> Load(BOMLine bomLine)
        {
            return Where(iss => iss.BOMLineId == bomLine.Id).OnLoad(iss => iss._bomline = bomLine).Load();
        }

        /// <summary>
        /// Zwraca pozycje rozliczeń dla dokumentów magazynowych 
        /// </summary>
        /// <param name="hmDocument"></param>
        /// <returns></returns>
        public static DbSet<WorkOrderIssue> Load(HMDocument hmDocument)
        {
            return
                Where(i => i.StoreDocumentId == hmDocument.Id).OnLoad(iss => iss._storeDocument = hmDocument).Load();
        }


        /// <summary>
        /// Zwraca ilość rozliczoną 
        /// </summary>
        /// <param name="workOrderLine"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public static decimal GetTotalIssue(WorkOrderLine workOrderLine, Item item)
        {
            // A missing line or item gives zero instead of running a query.
            return workOrderLine == null || item == null
                ? decimal.Zero
                : GetTotalIssue(workOrderLine.Id, item.Id);
        }

        /// <summary>
        /// Zwraca ilość rozliczoną zestawu dla linii i inputu towaru
        /// </summary>
        /// <param name="workOrderLineId"></param>
        /// <param name="bomLineId"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public static decimal GetTotalIssue(int workOrderLineId, int bomLineId, int itemId)
        {
            // ISNULL/COALESCE makes the sum 0 when nothing matches. Issued and scrap quantities
            // are added together, as they are when order lines are completed.
            return
                Where(i => i.WorkOrderLineId == workOrderLineId && i.BOMLineId == bomLineId && i.ItemId == itemId)
                    .GetScalar<decimal>(Provider.IsNullFunction + @"(SUM(IssueQty+IssueScrapQty),0)");
        }

        /// <summary>
        /// Zwraca ilość rozliczoną zestawu
        /// </summary>
        /// <param name="workOrderLineId"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public static decimal GetTotalIssue(int workOrderLineId, int itemId)
        {
            return
                Where(i => i.WorkOrderLineId == workOrderLineId && i.ItemId == itemId).GetScalar<decimal>(
                    Provider.IsNullFunction + @"(SUM(IssueQty+IssueScrapQty),0)");
        }

        /// <summary>
        /// Zwraca ilość rozliczoną zestawu
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public static decimal GetTotalIssue(int itemId)
        {
            return
                Where(i => i.ItemId == itemId).GetScalar<decimal>(Provider.IsNullFunction + @"(SUM(IssueQty+IssueScrapQty),0)");
        }

        #endregion

        #region Fields

        decimal _planQty;
        private decimal _scrapQty;
        bool _input;
        bool _output;
        WorkOrder _workorder;
        WorkOrderLine _workorderline;
        private WorkOrderLabor _workorderLabor;
        BOMLine _bomline;
        Item _item;
        HMDocument _storeDocument;
        DbSet<HmDocumentLine> _storeDocumentLines;
        Store _store;
        DbSet<LotIssue> _lotIssues;
        Dictionary<string, object> _nativeFeatures;

        #endregion

        #region Properties

        #region Database-bound

        /// <summary>
        /// Zwraca/ustala Id DbObject WorkOrder
        /// <para>Dla FieldName="WorkOrderID", MemberFlag.Id</para>
        /// </summary>
        [DbField("WorkOrderID", FieldFlags.Id)]
        public int WorkOrderId
        {
            get;
            set;
        }

        /// <summary>
        /// Zwraca/ustala Id DbObject WorkOrderLine
        /// <para>Dla FieldName="WorkOrderItemID", MemberFlag.Id</para>
        /// </summary>
        [DbField("WorkOrderItemID", FieldFlags.Id)]
        public int WorkOrderLineId
        {
            get;
            set;
        }

        /// <summary>
        /// Zwraca/ustala Id DbObject BOMLine
        /// <para>Dla FieldName="BOMItemID", MemberFlag.Id | MemberFlag.Optional</para>
        /// </summary>
        [DbField("BOMItemID", FieldFlags.Id | FieldFlags.Optional)]
        public int? BOMLineId
        {
            get;
            set;
        }

        /// <summary>
        /// Zwraca/ustala Id DbObject Item
        /// <para>Dla Flags MemberFlag.Id</para>
        /// </summary>
        [DbField(FieldFlags.Id)]
        public int ItemId
        {
            get;
            set;
        }

        /// <summary>
        /// Zwraca/ustala Id DbObject HMDocument
        /// <para>Dla Flags MemberFlag.Id</para>
        /// </summary>
        [DbField(FieldFlags.Id)]
        public int StoreDocumentId
        {
            get;
            set;
        }

        /// <summary>
        /// Zwraca/ustala ilość planowaną
        /// <para>For Flags MemberFlag.None, Precision 22, Scale 6</para>
        /// </summary>
        [DbField(22, 6)]
        public decimal PlanQty
        {
            get
            {
                return _planQty;
            }

            set
            {
                _planQty = value;
                OnPropertyChanged("PlanQty");
            }
        }

        /// <summary>
        /// Zwraca/ustala ilość rozliczoną
        /// <para>For Flags MemberFlag.None, Precision 22, Scale 6</para>
        /// </summary>
        [DbField(22, 6)]
        public decimal IssueQty
        {
            get;
            set;
        }

        /// <summary>
        /// Zwraca/ustala ilość rozliczoną odpadu
        /// </summary>
        [DbField("IssueScrapQty", 22, 6)]
        public decimal ScrapQty
        {
            get
            {
                return _scrapQty;
            }
            set
            {
                _scrapQty = value;
                OnPropertyChanged("ScrapQty");
            }
        }

        /// <summary>
        /// Zwraca/ustala datę operacji
        /// <para>For  Flags MemberFlag.None</para>
        /// </summary>
        [DbField]
        public DateTime IssueDate
        {
            get;
            set;
        }

        /// <summary>
        /// Zwraca/ustala jednostkę miary
        /// </summary>
        [DbField(10, FieldFlags.Optional)]
        public string Um
        {
            get;
            set;
        }

        /// <summary>
        /// Zwraca/ustala Id DbObject Store
        /// <para>For FieldName="StoreID", Flags MemberFlag.Id</para>
        /// </summary>
        [DbField("StoreID", FieldFlags.Id)]
        public int StoreId
        {
            get;
            set;
        }

        /// <summary>
        /// Zwraca/ustala koszt linii
        /// <para>For FieldName="UnitCost", Flags None, PRECISION 20, SCALE 4</para>
        /// </summary>
        [DbField("UnitCost", 20, 4)]
        public decimal Cost
        {
            get;
            set;
        }

        /// <summary>
        /// <para>For FieldName="ItemInput", Flags MemberFlag.Id</para>
        /// </summary>
        [DbField("ItemInput", FieldFlags.Id)]
        public bool Input
        {
            get
            {
                return _input;
            }

            set
            {
                _input = value;
                OnPropertyChanged("Input");
            }
        }

        /// <summary>
        /// Zwraca/ustala czy pozycja jest produkowana
        /// <para>For FieldName="ItemOutput", Flags MemberFlag.Id</para>
        /// </summary>
        [DbField("ItemOutput", FieldFlags.Id)]
        public bool Output
        {
            get
            {
                return _output;
            }

            set
            {
                _output = value;
                OnPropertyChanged("Output");
            }
        }

        /// <summary>
        /// brygada produkcyjna
        /// </summary>
        [DbField(60, FieldFlags.Optional)]
        public string Shift
        {
            get;
            set;
        }

        /// <summary>
        /// Zwraca/ustala typ dokumentu
        /// <para>For Flags MemberFlag.Optional</para>
        /// </summary>
        [DbField(250, FieldFlags.Optional)]
        public string DocumentType
        {
            get;
            set;
        }

        /// <summary>
        /// Zwraca/ustala serię dokumentu
        /// <para>For Flags MemberFlag.Optional</para>
        /// </summary>
        [DbField(250, FieldFlags.Optional)]
        public string DocumentSeries
        {
            get;
            set;
        }

        /// <summary>
        /// Zwraca/ustala opis rozliczenia
        /// <para>For Flags MemberFlag.Optional, PRECISION MaxIntegerValue</para>
        /// </summary>
        [DbField(int.MaxValue, FieldFlags.Optional)]
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Zwraca/ustala numer seryjny produkowanego indeksu
        /// <para>For Flags MemberFlag.Optional</para>
        /// </summary>
        [DbField(40, FieldFlags.Optional)]
        public string Lot
        {
            get;
            set;
        }

        /// <summary>
        /// Zwraca/ustala Id DbObject WorkOrderLabor
        /// <para>Dla MemberFlag.Optional</para>
        /// </summary>
        [DbField(FieldFlags.Optional)]
        public int? WorkOrderLaborId
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Zwraca jednostkowy koszt rozliczenia
        /// </summary>
        public decimal UnitCost
        {
            get
            {
                // Zero or negative quantities give a unit cost of 0, which also avoids dividing by
                // zero. Cost holds the total cost of the line, so 120 over 8 units gives 15.
                return IssueQty <= decimal.Zero ? decimal.Zero : Cost / IssueQty;
            }
        }

        /// <summary>
        /// Zwraca wartość rozliczenia dokumentu magazynowego
        /// </summary>
        public decimal IssueValue
        {
            get
            {
                return Convert.ToDecimal(StoreDocumentLines.Where(sl => sl != null).Sum(line => line.NetValue));
            }
        }

        /// <summary>
        /// Zwraca/ustala DbObject WorkOrder
        /// </summary>
        [XmlIgnore]
        public WorkOrder WorkOrder
        {
            get
            {
                // The order is loaded once on first access and then cached. Clear() drops the
                // cache.
                return _workorder ?? (_workorder = GetOrCreate<WorkOrder>(WorkOrderId));
            }

            set
            {
                _workorder = value;
                if (_workorder != null)
                {
                    WorkOrderId = _workorder.Id;
                    UnitId = _workorder.UnitId;
                }
                else
                {
                    WorkOrderId = ZeroId;
                }

                OnPropertyChanged("WorkOrder");
            }
        }

        /// <summary>
        /// Zwraca/ustala DbObject WorkOrderLine
        /// </summary>
        [XmlIgnore]
        public WorkOrderLine WorkOrderLine
        {
            get
            {
                return _workorderline ?? (_workorderline = GetOrCreate<WorkOrderLine>(WorkOrderLineId));
            }
            set
            {
                _workorderline = value;
                if (_workorderline != null)
                {
                    WorkOrderLineId = _workorderline.Id;
                    // The order is taken from the line so that WorkOrderId always matches the
                    // line. UnitId is then set from the line, after the WorkOrder setter has set
                    // it from the order.
                    WorkOrder = _workorderline.WorkOrder;
                    UnitId = _workorderline.UnitId;
                }
            }
        }

        /// <summary>
        /// Zwraca/ustala DbObject WorkOrderLabor
        /// </summary>
        public WorkOrderLabor WorkOrderLabor
        {
            get
            {
                return _workorderLabor ?? (_workorderLabor = GetOrCreate<WorkOrderLabor>(WorkOrderLaborId));
            }
            set
            {
                _workorderLabor = value;
                // NullId is used instead of zero because the column is optional.
                WorkOrderLaborId = _workorderLabor == null ? NullId : (int?)_workorderLabor.Id;
                OnPropertyChanged("WorkOrderLabor");
            }
        }

        /// <summary>
        /// Zwraca/ustala DbObject BOMLine
        /// </summary>
        [XmlIgnore]
        public BOMLine BOMLine
        {
            get
            {
                // A missing BOM line stays null instead of loading an object with no Id.
                // Settlements may exist without a BOM line.
                if (_bomline == null && BOMLineId == null)
                {
                    return _bomline = null;
                }
                return _bomline ?? (_bomline = GetOrCreate<BOMLine>(BOMLineId));
            }
            set
            {
                _bomline = value;
                if (_bomline != null)
                {
                    BOMLineId = _bomline.Id;
                    // Assigning a BOM line overwrites the planned, issued and scrap quantities and
                    // the direction flags. Set it before entering quantities by hand. Scrap is a
                    // percentage of PlanQty, e.g. quantity 50 with scrap 4 gives ScrapQty 2.
                    PlanQty = IssueQty = _bomline.Quantity;
                    ScrapQty = PlanQty*_bomline.Scrap/100;
                    Input = _bomline.Input;
                    Output = _bomline.Output;
                }

                OnPropertyChanged("BOMLine");
            }
        }

        /// <summary>
        /// Zwraca/ustala DbObject Item
        /// </summary>
        public Item Item
        {
            get
            {
                return _item ?? (_item = GetOrCreate<Item>(ItemId));
            }
            set
            {
                _item = value;
                // Clearing the item sets ItemId to ZeroId, and OnBeforeSave then rejects the save.
                ItemId = _item != null ? _item.Id : ZeroId;
            }
        }

        /// <summary>
        /// Zwraca/ustala DbObject HMDocument
        /// </summary>
        [XmlIgnore]
        public HMDocument HMDocument
        {
            get
            {
                return _storeDocument ?? (_storeDocument = GetOrCreate<HMDocument>(StoreDocumentId));
            }
            set
            {
                _storeDocument = value;
                StoreDocumentId = _storeDocument != null ? _storeDocument.Id : ZeroId;
            }
        }

        /// <summary>
        /// Zwraca zbiór <seealso cref="HmDocumentLine"/> dla <seealso cref="HMDocument"/> 
        /// </summary>
        public DbSet<HmDocumentLine> StoreDocumentLines
        {
            get
            {
                // A record that has not been saved gets an empty set instead of a query, because
                // it has no Id to match.
                return _storeDocumentLines ?? (_storeDocumentLines = LoadOrEmptyIfNew(HmDocumentLine.Select(this)));
            }
        }

        /// <summary>
        /// Zwraca skrótu dokumentu
        /// </summary>
        public string StoreDocumentShortcut
        {
            get
            {
                var storedoc = HMDocument.StoreDocument;
                // The linked stock document's shortcut is preferred once it exists in the
                // database. Otherwise the shortcut of the HMDocument is shown.
                return storedoc != null && !storedoc.IsNew ? storedoc.Shortcut : HMDocument.Shortcut;
            }
        }

        /// <summary>
        /// Zwraca/ustala DbObject Store
        /// </summary>
        [XmlIgnore]
        public Store Store
        {
            get
            {
                return _store ?? (_store = GetOrCreate<Store>(StoreId));
            }
            set
            {
                _store = value;
                StoreId = _store != null ? _store.Id : ZeroId;
            }
        }

        /// <summary>
        /// Zwraca/ustawia zbiór <seealso cref="Lorvirix.Manufacture.Business.LotIssue"/> dla rozliczenia produkcji
        /// </summary>
        public DbSet<LotIssue> LotIssues
        {
            get
            {
                return _lotIssues ?? (_lotIssues = LoadOrEmptyIfNew(Lorvirix.Manufacture.Business.LotIssue.Select(this)));
            }
            set { _lotIssues = value; }
        }

        /// <summary>
        /// Zwraca pierwszy <seealso cref="Lorvirix.Manufacture.Business.LotIssue"/> dla rozliczenia produkcji lub nowy, jeżeli rozliczenie nie ma żadnego
        /// </summary>
        public LotIssue LotIssue
        {
            get
            {
                // When there are no lot issues, a new detached LotIssue is returned. It is not
                // added to LotIssues, so changes to it are not saved.
                return !LotIssues.Any() ? new LotIssue() : LotIssues.FirstOrDefault();
            }
        }

        /// <summary>
        /// Natywna kompozycja składników cechy produkowanego indeksu
        /// </summary>
        public Dictionary<string, object> NativeFeatures
        {
            get
            {
                return _nativeFeatures ?? (_nativeFeatures = new Dictionary<string, object>());
            }
        }

        #endregion

        #region Non-database-bound

        /// <summary>
        /// Metoda utworzenia nowego <seealso cref="HmDocumentLine"/> na podstawie powiazanego <seealso cref="Item"/> i <seealso cref="Store"/>
        /// </summary>
        /// <param name="store"></param>
        /// <param name="addScrapQty">Ilość odpadu zostanie dodana do ilości rozliczeniowej</param>
        /// <param name="quantity">Ilość. To pole ustala ilość (jeżeli ma ustawioną wartość) niezależnie od IssueQty + ScrapQty</param>
        /// <returns></returns>
        public HmDocumentLine CreateHmDocumentLine(Store store, bool addScrapQty = true, double? quantity = null)
        {
            // The sign follows direction: consumed materials (Input) go out as negative quantity,
            // products come in as positive. An explicit quantity bypasses IssueQty, ScrapQty and
            // the sign, so the caller gives it signed, e.g. -5 for a lot issued from an input.
            var line = Item.CreateHmDocumentLine(store,
                quantity ?? (Convert.ToDouble(IssueQty) + (addScrapQty ? Convert.ToDouble(ScrapQty) : 0)) *
                (Input ? -1 : 1));
            line.Um = Um;
            foreach (var nativeFeature in NativeFeatures)
            {
                // Dictionary.Add throws if the line already holds one of these feature keys.
                line.NativeFeatures.Add(nativeFeature.Key, nativeFeature.Value);
            }
            return line;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Czyści wszystkie pola związane z relacją
        /// </summary>
        public override void Clear()
        {
            // Only the cached relations are dropped. Lot issues, document lines, labor and native
            // features stay cached.
            base.Clear();
            _workorder = null;
            _workorderline = null;
            _item = null;
            _bomline = null;
            _store = null;
            _storeDocument = null;
        }

        #endregion

        #region DbEvents

        /// <summary>
        /// Akcja wykonywania przed zapisem do bazy danych
        /// </summary>
        /// <param name="result"></param>
        protected override void OnBeforeSave(Result result)
        {
            // All missing references are reported together instead of stopping at the first one.
            if (WorkOrderId == ZeroId || WorkOrderLineId == ZeroId)
            {
                result.AddError("Nie wybrano Zlecenia Produkcyjnego!");
            }
            if (ItemId == ZeroId)
            {
                result.AddError("Nie wybrano Indeksu!");
            }
            if (StoreId == ZeroId)
            {
                result.AddError("Nie wybrano Magazynu!");
            }
        }

        /// <summary>
        /// Zapis do bazy danych
        /// </summary>
        /// <returns></returns>
        public override Result Save()
        {
            // IsNew must be read before base.Save(), which gives the record its Id and clears the
            // new state.
            var isNew = IsNew;
            var saveResult = base.Save();
            // Order-line totals and BOM issue quantities are updated only when the record is first
            // inserted. Editing a saved settlement leaves them unchanged, so a changed quantity is
            // not reflected there.
            if (saveResult.Succeed && isNew)
            {
                if (BOMLine != null && BOMLineId != ZeroId)
                {
                    saveResult.Append(BOMLine.SetIssueQty());
                }

                if (Output)
                {
                    // Completed quantity on the order line counts scrap as well, e.g. IssueQty 10
                    // and ScrapQty 2 add 12. OnAfterDelete subtracts the same sum, so both places
                    // must use the same formula.
                    saveResult.Append(WorkOrder.SetLineCompleted(WorkOrderLineId, IssueQty + ScrapQty));
                    saveResult.Append(WorkOrder.SetManufactureLineCompleted(WorkOrderLineId, ItemId, IssueQty + ScrapQty,
                        IssueDate));
                }
            }
            return saveResult;
        }

        public static DbSet<WorkOrderIssue> Load(int itemId, DateTime dateFrom, DateTime dateTo)
        {
            return
                Where(issue => issue.ItemId == itemId && issue.IssueDate >= dateFrom && issue.IssueDate <= dateTo)
                    .Load();
        }

        /// <summary>
        /// Akcja wykonywana po zapisie rozliczenia
        /// </summary>
        /// <param name="result"></param>
        protected override void OnAfterSave(Result result)
        {
            base.OnAfterSave(result);
            // Nothing is done after a failed save, so lot issues are not written without their
            // parent.
            if (result.Fail)
            {
                return;
            }
            // Component costs of the order are recalculated after each consumed-material
            // settlement only when the module setting asks for it. Deletion recalculates them
            // whenever Input is set.
            if (result.Succeed && Input && ManufactureModule.Settings.WorkOrderIssueSetCostAfterIssue)
            {
                result.Append(WorkOrder.SetComponentsCost(WorkOrderId));
            }
            // Lot issues are saved after this record so that they can take its Id. On a new
            // settlement the Id is assigned only by the save.
            if (LotIssues != null)
                foreach (var lotIssue in LotIssues)
                {
                    lotIssue.WorkOrderIssueId = Id;
                    result.Append(lotIssue.Save());
                }
        }

        /// <summary>
        /// Akcja wykonywana po usunięciu rozliczenia
        /// </summary>
        /// <param name="result"></param>
        protected override void OnAfterDelete(Result result)
        {
            base.OnAfterDelete(result);
            if (BOMLine != null && BOMLineId != ZeroId)
            {
                result.Append(BOMLine.SetIssueQty());
            }
            if (Input)
            {
                result.Append(WorkOrder.SetComponentsCost(WorkOrderId));
            }
            if (Output)
            {
                // The sum is negated to reverse exactly what Save added for an output line. It
                // relies on IssueQty and ScrapQty still holding the values that were saved.
                result.Append(WorkOrder.SetLineCompleted(WorkOrderLineId, (IssueQty + ScrapQty) * -1));
                result.Append(WorkOrder.SetManufactureLineCompleted(WorkOrderLineId, ItemId,
                    (IssueQty + ScrapQty) * -1, IssueDate));
            }

            // Lot issues and document links are removed only when all the reversals above
            // succeeded. A failed reversal leaves them in place.
            if (result.Succeed)
            {
                LotIssues.Delete();
                Link.ClearLinks(BusinessObject.WorkOrderIssue, Id);

                // Input and Output are checked as alternatives, so a record with both flags clears
                // only the input-document links.
                if (Input)
                {
                    Link.ClearLinks(BusinessObject.StoreDocumentInput, StoreDocumentId);
                }
                else if (Output)
                {
                    Link.ClearLinks(BusinessObject.StoreDocumentOutput, StoreDocumentId);
                }
            }
        }

        #endregion

        /// <summary>
        /// Zwraca tekst niezależny od kultury
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // WorkOrder is loaded lazily, so this may query the database.
            return "Rozliczenie zlecenia " + WorkOrder.Shortcut;
        }
    }
}
