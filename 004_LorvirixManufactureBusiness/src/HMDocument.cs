/*
 * Stores a production warehouse document header in the HMDocument table and mirrors it into an
 * Enova store document or purchase order. The static factory methods share one sequence. They save
 * a header to get its Id, then add HmDocumentLine rows built from work order issues, components or
 * reservations. They save the header again so OnAfterSave writes the lines, then call
 * CreateStoreDocument and SaveStoreDocument. After the Enova document saves, UpdateHmDocument
 * copies its Id and number back into ForeignId and Shortcut, and the line updaters copy prices,
 * net values and line ids back onto each line. Store, Contractor, StoreDocument and the line set
 * are loaded on first use and cached in private fields until Clear resets them.
 */
using Hydra.Core;
using Hydra.Enova;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Worm;
using Worm.Features;
using Worm.Ui.Core;

namespace Lorvirix.Manufacture.Business
{
    /// <summary>
    /// The table mapping carries the condition (Status = 1) next to the table name.
    /// </summary>
    [DbTable("HMDocument", "(Status = 1)")]
    public class HMDocument : MRPUnitDocument<HMDocument>
    {
        /// <summary>
        /// Caches for the navigation properties below, filled on first access from the matching id
        /// fields.
        /// </summary>
        private Store _store;
        private Contractor _contractor;
        private StoreDocument _storeDocument;
        /// <summary>
        /// Clear does not reset this cache, unlike the other four.
        /// </summary>
        private DbSet<WorkOrderIssue> _workOrderIssues;
        private DbSet<HmDocumentLine> _lines;

        public HMDocument()
        {
            // Defaults every new header: the workstation is the current machine name, input
            // pricing is off and the date is Factory.DbNow.
            Workstation = Environment.MachineName;
            InputPriceType = InputPriceType.None;
            Date = Factory.DbNow;
        }

        /// <summary>
        /// Chains to the default constructor first, so a null date keeps Factory.DbNow. The
        /// definition shortcut goes into Name, and CreateStoreDocument and CreatePurchaseDocument
        /// later resolve their DocumentDef from it.
        /// </summary>
        public HMDocument(HMDocumentKind kind, string docDefShortcut, string seriesShortcut, IStore store, int? contractorId = null, DateTime? date = null, string description = null) : this()
        {
            DocumentKind = kind;
            if (date != null) Date = date.Value;
            // A null store is stored as ZeroId, because StoreId is a required non-nullable field.
            StoreId = (store != null ? store.Id : ZeroId);
            Description = description;
            Name = docDefShortcut;
            Series = seriesShortcut;
            ContractorId = contractorId;
        }

        /// <summary>
        /// Null definition, series or contractor arguments pass through as null shortcuts or a null
        /// contractor id.
        /// </summary>
        public HMDocument(HMDocumentKind kind, IDocumentDef docDef, IDocumentSeriesDef series, IStore store, IContractor contractor, DateTime? date, string description)
            : this(kind, docDef?.Shortcut, series?.Shortcut, store, contractor?.Id, date, description)
        {
        }

        #region Meta Columns

        /// <summary>
        /// Id of the Enova document created from this header, written by UpdateHmDocument after
        /// that document saves.
        /// </summary>
        [DbField(FieldFlags.Required)]
        public int ForeignId { get; set; }

        [DbField(FieldFlags.Required | FieldFlags.Optional)]
        public int? ParentId { get; set; }

        /// <summary>
        /// When the document definition's Type equals 106, CreateStoreDocument reads this value as
        /// a Store id for StoreTo instead of as a contractor id.
        /// </summary>
        [DbField(FieldFlags.Required | FieldFlags.Optional)]
        public int? ContractorId { get; set; }

        #endregion


        /// <summary>
        /// Kept in step with the Store property setter, so it holds ZeroId when no store is
        /// assigned.
        /// </summary>
        [DbField(FieldFlags.Required)]
        public int StoreId { get; set; }

        /// <summary>
        /// Data wystawienia dokumentu
        /// </summary>
        [DbField]
        public DateTime Date { get; set; }

        /// <summary>
        /// Typ dokumentu produkcyjnego.
        /// <para>MG - dokument Magazynowy</para>
        /// </summary>
        [DbField]
        public HMDocumentKind DocumentKind { get; set; }

        /// <summary>
        /// Dodatkowe parametry dokumenut
        /// </summary>
        [DbField(int.MaxValue, FieldFlags.Optional)]
        public string DocumentMeta { get; set; }

        /// <summary>
        /// Nazwa stanowiska, na którym wygenerowano dokument.
        /// </summary>
        [DbField(255, FieldFlags.Optional)]
        public string Workstation { get; set; }

        [DbField]
        public double NetValue { get; set; }

        /// <summary>
        /// CreateIssueInputDocument sets this from IssueParams.PriceType. With ComponentsValue,
        /// AddEnovaStoreDocumentLines prices every line from the linked output document's net value
        /// instead of the line price.
        /// </summary>
        [DbField]
        public InputPriceType InputPriceType { get; set; }
        /// <summary>
        /// Czu dokument jest dokumentem przyjęcia (wyrobu)
        /// </summary>
        [DbField]
        public bool Input { get; set; }

        #region Enova Gets


        public Store Store
        {
            // Resolved from StoreId on first read. Changing StoreId directly afterwards does not
            // refresh the cached Store until Clear runs.
            get { return _store ?? (_store = DbObject<Store>.GetOrCreate(StoreId)); }
            set
            {
                _store = value;
                // The setter keeps StoreId consistent with the assigned object; null maps to
                // ZeroId.
                StoreId = _store?.Id ?? ZeroId;
            }
        }

        public Contractor Contractor
        {
            get { return _contractor ?? (_contractor = DbObject<Contractor>.GetOrCreate(ContractorId)); }
            set
            {
                _contractor = value;
                // A null contractor stores ZeroId rather than null in the nullable ContractorId.
                ContractorId = _contractor?.Id ?? ZeroId;
            }
        }

        public StoreDocument StoreDocument
        {
            // Resolved from ForeignId, so it reflects the Enova document only after
            // UpdateHmDocument has stored that document's Id; cached until Clear.
            get { return _storeDocument ?? (_storeDocument = DbObject<StoreDocument>.GetOrCreate(ForeignId)); }
        }



        #endregion

        #region Relation Gets
        /// <summary>
        /// Pobranie zlecenia dla dokumentu produkcyjnego
        /// </summary>
        public DbSet<WorkOrderIssue> WorkOrderIssues
        {
            get
            {
                return _workOrderIssues ?? (_workOrderIssues = WorkOrderIssue.Load(this));
            }
        }

        public WorkOrder WorkOrder
        {
            get
            {
                // With no issues this returns a freshly constructed WorkOrder instead of null;
                // otherwise it returns the order of the first issue.
                if (WorkOrderIssues.Any() == false) return new WorkOrder();
                return WorkOrderIssues.FirstOrDefault().WorkOrder;
            }
        }

        public decimal DocumentNetValue
        {
            // The Enova document keeps NetValue as double, so it is converted here for decimal
            // callers.
            get { return Convert.ToDecimal(StoreDocument.NetValue); }
        }

        /// <summary>
        /// Cached set of lines. OnAfterSave iterates it, so lines added before a header save are
        /// written by that save.
        /// </summary>
        public DbSet<HmDocumentLine> Lines => _lines ?? (_lines = HmDocumentLine.Load(this));

        public string DocumentHeader
        {
            // Builds newline-separated key=value text; the store code key is always left empty.
            // For example, Name "PW", Series "A" and Description "x" give
            // "typ_dokumentu=PW\nseria=A\nkodmag=\nopis=x\n".
            get { return string.Format("typ_dokumentu={0}\nseria={1}\nkodmag={2}\nopis={3}\n", Name, Series, "", Description); }
        }

        public string ContractorHeader
        {
            get
            {
                // Loads the contractor again on every call instead of using the cached Contractor
                // property, and ends the line with \r\n, unlike DocumentHeader.
                var contr = DbObject<Contractor>.GetOrCreate(ContractorId);
                return string.Format("khkod={0}\r\n", contr.Shortcut);
            }
        }
        #endregion

        /// <summary>
        /// Zapisuje linie dokumentu na bazie danych.
        /// </summary>
        protected override void OnAfterSave(Result result)
        {
            // Runs after the header row is saved, so Id is available. Each line is stamped with
            // the header's Id, UnitId and DocumentKind before its own save, and every line result
            // is appended to the caller's result. Each header save therefore rewrites all cached
            // lines.
            base.OnAfterSave(result);
            foreach (var item in Lines)
            {
                item.DocumentId = Id;
                item.UnitId = UnitId;
                item.DocumentKind = DocumentKind;
                result.Append(item.Save());
            }
        }

        protected override void OnAfterDelete(Result result)
        {
            base.OnAfterDelete(result);
            // Deletes the lines, then removes links stored under this Id. The Input flag picks the
            // input or output store document object for the first set of links.
            result.Append(Lines.Delete());
            LinkBase<Link>.ClearLinks(Input ? BusinessObject.StoreDocumentInput : BusinessObject.StoreDocumentOutput, Id);
            LinkBase<Link>.ClearLinks(BusinessObject.HMDocument, Id);
        }

        public override void Clear()
        {
            // Drops the cached objects so later reads reload them from the current ids; the work
            // order issue cache is kept.
            base.Clear();
            _contractor = null;
            _lines = null;
            _store = null;
            _storeDocument = null;
        }


        public static WorkOrderType GetWorkOrderType(string woName)
        {
            var workOrderName = woName;
            // Finds the work order type whose WorkOrderName equals the given name, through a
            // predicate on GetOrCreate.
            return DbObject<WorkOrderType>.GetOrCreate(wot => wot.WorkOrderName == workOrderName);
        }

        public static Result CreateIssueInputDocument(IssueParams issueParams, IEnumerable<WorkOrderIssue> issues, WorkOrder workOrder, Store store, double componentsValue = 0, string description = null)
        {
            var result = new Result();
            // With no issues, nothing is created and an empty Result is returned.
            if (issues == null || !issues.Any())
                return result;
            int contractorId = 0;
            // The contractor comes from the sales order or from the configured supplier. When
            // ContractorFromOrder is set and there is no sales order, contractorId stays 0.
            if (issueParams.ContractorFromOrder)
            {
                if (workOrder.SalesOrderDocument != null)
                    contractorId = workOrder.SalesOrderDocument.ContractorId;
            }
            else
            {
                contractorId = issueParams.SupplierId ?? ZeroId;

            }

            // The document is dated with the earliest issue date among all issues.
            var issueDate = issues.Min(issue => issue.IssueDate);

            if (string.IsNullOrEmpty(description))
                description = workOrder.Shortcut + " " + workOrder.Description;
            var HMDocument = new HMDocument
            (
                 HMDocumentKind.MG,
                 issueParams.DocumentShortcut,
                 issueParams.DocumentSeries,
                 store,
                 contractorId,
                 issueDate, description) { Input = true };
            // The first save only gives the header an Id, which the lines and issues need.
            // result.Data receives that Id even when the save fails.
            var savedDocument = HMDocument.Save();
            result.Data = HMDocument.Id;
            if (savedDocument.Succeed)
            {
                foreach (var issue in issues)
                {
                    var hmDocumentLine = issue.CreateHmDocumentLine(store, issueParams.AddScrapQty);
                    // Issues without a lot get one formatted from the configured output lot
                    // template.
                    hmDocumentLine.Lot = string.IsNullOrWhiteSpace(issue.Lot) ? issue.Format(ManufactureModule.Settings.WorkOrderIssueOutputDocumentLotTemplate) : issue.Lot;
                    SetDocumentLinePrice(hmDocumentLine, issue, issueParams, componentsValue);
                    HMDocument.InputPriceType = issueParams.PriceType;
                    HMDocument.Lines.Add(hmDocumentLine);
                    // The line and the issue both point at the header. The line is saved here and
                    // saved again by the second header save.
                    hmDocumentLine.DocumentId = issue.StoreDocumentId = HMDocument.Id;
                    hmDocumentLine.Save();
                    // The issue cost is the absolute line net value; for example, NetValue -120.5
                    // gives Cost 120.5.
                    issue.Cost = Convert.ToDecimal(hmDocumentLine.NetValue);
                    if (issue.Cost < 0)
                        issue.Cost *= -1;
                    result.Append(issue.Save());
                    // This is set after the line's own save, so it is persisted by the second
                    // header save through OnAfterSave.
                    hmDocumentLine.WorkOrderIssueId = issue.Id;
                }
                // This second save writes all collected lines through OnAfterSave, and only on
                // success is the Enova store document built and saved.
                savedDocument = HMDocument.Save();
                if (savedDocument.Succeed)
                {
                    savedDocument.AddInfo("Utworzono dokument magazynowy przyjęcia " + HMDocument.Name);

                    var storeDocument = CreateStoreDocument(HMDocument);

                    if (issueParams.RelationDef != null)
                    {
                        // The relation links the sales order to the new store document, with one
                        // relation line per issue taken from the sales order line number.
                        var relation = DocumentRelation.Create(issueParams.RelationDef, workOrder.SalesOrderDocument, storeDocument);
                        foreach (var issue in issues)
                        {
                            relation.AddLine(issue.WorkOrderLine.SalesOrderLine.LineNr);
                        }
                        storeDocument.ChildRelations.Add(relation);
                    }
                    savedDocument.Append(SaveStoreDocument(HMDocument, storeDocument, issueParams.DocumentState));
                }
                // The header save result, including the store document save, is merged into the
                // accumulated issue results.
                result += savedDocument;
            }
            else
                result.Append(savedDocument);
            return result;
        }

        public static void SetDocumentLinePrice(HmDocumentLine line, WorkOrderIssue issue, IssueParams issueParams, double componentsValue = 0)
        {
            // A positive issue cost first seeds the line: NetValue is the cost and Price is cost
            // per issued quantity. For example, Cost 200 with IssueQty 4 gives Price 50; IssueQty
            // 0 gives Price 0.
            if (issue.Cost > 0)
            {
                line.NetValue = Convert.ToDouble(issue.Cost);
                line.Price = issue.IssueQty > 0 ? Convert.ToDouble(issue.Cost / issue.IssueQty) : 0;
            }

            // Every price type except None and unlisted values overrides the seeded values. With
            // those two, the cost-based values, or the values set by CreateHmDocumentLine when
            // cost is not positive, are kept.
            switch (issueParams.PriceType)
            {
                case InputPriceType.None:
                    return;
                case InputPriceType.ArticleBasePrice:
                    line.Price = Convert.ToDouble(issue.Item.ArticleBasePrice);
                    line.NetValue = line.Quantity * line.Price;
                    break;
                case InputPriceType.ItemPrice:
                    line.Price = Convert.ToDouble(issue.Item.BasePrice);
                    line.NetValue = line.Quantity * line.Price;
                    break;
                case InputPriceType.ComponentsValue:
                    // The whole components value becomes the line net value. Price is derived only
                    // for positive quantity; for example, 300 over quantity 6 gives 50. Quantity 0
                    // keeps the earlier price.
                    line.NetValue = componentsValue;
                    if (line.Quantity > 0)
                        line.Price = componentsValue / line.Quantity;
                    break;
                case InputPriceType.ArticlePurchasePrice:
                    line.Price = Convert.ToDouble(issue.Item.ArticlePurchasePrice);
                    line.NetValue = line.Quantity * line.Price;
                    break;
                case InputPriceType.FromFeature:
                    line.Price = GetProductPrice(issue, issueParams);
                    line.NetValue = line.Quantity * line.Price;
                    break;
                default:
                    return;

            }
        }


        private static double GetProductPrice(WorkOrderIssue workOrderIssue, IssueParams issueParams)
        {
            // The price comes from the WorkOrderIssue feature named by PriceFeature. It yields 0
            // when that feature is missing, is not a script, or the script returns null.
            FeatureDef featureDef = FeatureDef.Get(typeof(WorkOrderIssue), issueParams.PriceFeature);

            if (featureDef == null) return 0;

            var definition = new FeatureDefinition(featureDef);

            if (definition.IsScript == false) return 0;

            var val = definition.GetScriptValue(workOrderIssue);

            if (val == null) return 0;

            return Convert.ToDouble(val);
        }


        /// <summary>
        /// Metoda tworzy dokument zamówienia do dostawcy.
        /// </summary>
        public static Result CreateEnovaPurchaseOrderDocument(HMDocument hmDocument)
        {
            // Builds the purchase order header and one order line per HM line, then recalculates
            // totals before saving.
            var document = CreatePurchaseDocument(hmDocument);
            foreach (var hmDocumentLine in hmDocument.Lines)
            {
                var rq = CreatePurchaseOrderDocumentLine(hmDocumentLine);
                document.Lines.Add(rq);
            }
            document.RecalcValues(true);
            var result = new Result();

            // The configured document state selects a normal save or a buffer save. Any other
            // state saves nothing and returns an empty Result.
            switch (ManufactureModule.Settings.PurchaseOrderDocumentState)
            {
                case DocumentState.Approved:
                    result = document.Save();
                    UpdatePurchaseHmDocument(hmDocument, result);
                    break;
                case DocumentState.Buffered:
                    result = document.SaveToBuffer();
                    UpdatePurchaseHmDocument(hmDocument, result);
                    break;
            }

            // Data is replaced by the document object. UpdatePurchaseHmDocument has already read
            // the saved Id from it by then.
            result.Data = document;
            return result;
        }

        private static void UpdatePurchaseHmDocument(HMDocument hmDocument, Result result)
        {
            // Skips the copy-back when the save failed. The saved id is read from result.Data, and
            // a non-int value becomes 0.
            if (result.Fail)
                return;
            var orderDocument = DbObject<PurchaseOrderDocument>.Get((result.Data as int?).GetValueOrDefault());
            result.Append(UpdateHmDocument(hmDocument, orderDocument));
            result.Append(UpdateHmDocumentLines(hmDocument, orderDocument));
        }

        private static PurchaseOrderDocumentLine CreatePurchaseOrderDocumentLine(HmDocumentLine line)
        {
            var item = new PurchaseOrderDocumentLine();

            //Document Line Props
            item.Article = line.Article;
            item.Description = line.Description;
            // HM lines can carry negative quantities, as output documents do, so the order line
            // always gets the absolute quantity. NetValue is copied from the line, not recomputed.
            item.Quantity = Math.Abs(line.Quantity);
            item.Um = line.Um;

            item.Price = new CurrencyValue(line.Price);
            item.NetValue = Convert.ToDecimal(line.NetValue);

            item.Date = Factory.DbNow;

            return item;
        }


        private static PurchaseOrderDocument CreatePurchaseDocument(HMDocument hmDocument)
        {
            var document = new PurchaseOrderDocument();

            //Document record props
            document.Date = hmDocument.Date;
            document.OperationDate = Factory.DbNow;
            // The order definition is resolved from the header's Name. Date keeps the header date,
            // while OperationDate is the current time.
            document.DocumentDef = DocumentDef.Get(hmDocument.Name);
            document.Contractor = hmDocument.Contractor;
            document.Store = hmDocument.Store;
            document.Description = hmDocument.Description;
            return document;
        }

        private static void AddEnovaStoreDocumentLines(HMDocument hmDocument, StoreDocument storeDocument)
        {
            foreach (var line in hmDocument.Lines)
            {
                // The price is fixed per HM line. With ComponentsValue every line receives the
                // same value from GetComponentsValue.
                var price = hmDocument.InputPriceType == InputPriceType.ComponentsValue ? GetComponentsValue(hmDocument.Id) : Convert.ToDecimal(line.Price);
                // A line with lots becomes one store line per lot carrying that lot's quantity; a
                // line without lots becomes a single store line.
                if (line.Lots.Any())
                {
                    foreach (var hmDocumentLot in line.Lots)
                    {
                        var item = AddStoreDocumentLine(line, hmDocumentLot.Quantity, price);
                        item.Quantity = Math.Abs(hmDocumentLot.Quantity);
                        item.ParentDocId = line.ForeignId;

                        LotGroup lotGroup;
                        // A positive LotId names a store document line whose lot group is reused.
                        // Otherwise the group is looked up by lot shortcut and article.
                        if (hmDocumentLot.LotId != null && hmDocumentLot.LotId > 0)
                        {
                            item.LotId = hmDocumentLot.LotId.Value;
                            lotGroup = DbObject<StoreDocumentLine>.Get(item.LotId)?.LotGroup;
                        }
                        else
                        {
                            lotGroup = LotGroup.Get(hmDocumentLot.Lot, line.Article);
                        }

                        if (lotGroup != null)
                        {
                            // Only the shortcut of the found group is copied into a new LotGroup
                            // object.
                            item.LotGroup = new LotGroup { Shortcut = lotGroup.Shortcut };
                        }
                        foreach (var feature in line.NativeFeatures)
                        {
                            // Feature values are copied by key. Keys the store line does not
                            // define are skipped.
                            var f = item.NativeFeatures[feature.Key];
                            if (f != null)
                                f.Value = feature.Value;
                        }
                        storeDocument.Lines.Add(item);
                    }
                }
                else
                {
                    var item = AddStoreDocumentLine(line, line.Quantity, price);
                    item.ParentDocId = line.ForeignId;
                    foreach (var feature in line.NativeFeatures)
                    {
                        var f = item.NativeFeatures[feature.Key];
                        if (f != null)
                            f.Value = feature.Value;
                    }

                    // A blank Lot leaves the store line without a lot group.
                    if (!string.IsNullOrWhiteSpace(line.Lot))
                        item.LotGroup = new LotGroup { Shortcut = line.Lot };
                    storeDocument.Lines.Add(item);
                }
            }
        }

        private static Result UpdateHmDocumentLines(HMDocument hmDocument, PurchaseOrderDocument orderDocument)
        {
            var result = new Result();
            if (orderDocument != null)
            {
                foreach (var line in hmDocument.Lines)
                {
                    // Lines are matched by article, and the first order line with the same
                    // ArticleId wins. HM lines without a match keep their values.
                    var orderLine = orderDocument.Lines.FirstOrDefault(sdl => sdl.ArticleId == line.ArticleId);
                    if (orderLine != null)
                    {
                        line.Price = Convert.ToDouble(orderLine.Price.Amount);
                        line.NetValue = Convert.ToDouble(orderLine.NetValue);
                        line.ForeignId = orderLine.Id;
                        result.Append(line.Save());
                    }
                }
            }
            return result;
        }

        private static decimal GetComponentsValue(int hmDocId)
        {
            // Follows a link from this input document to an output document, then reads the net
            // value of that output document's Enova store document. A missing link, document or
            // store document gives 0.
            var lnk = DbObject<Link>.Get(lk => lk.ParentId == hmDocId && lk.BusinessObjectParent == BusinessObject.StoreDocumentInput && lk.BusinessObjectChild == BusinessObject.StoreDocumentOutput);
            if (lnk == null) return 0;
            var hmDoc = DbObject<HMDocument>.Get(lnk.ChildId);
            if (hmDoc == null) return 0;
            var storeDoc = DbObject<StoreDocument>.Get(hmDoc.ForeignId);
            if (storeDoc != null) return storeDoc.NetValue;
            return 0;
        }

        public static StoreDocument CreateStoreDocument(HMDocument hmDocument)
        {
            var storeDocument = new StoreDocument();

            //Document record props
            storeDocument.Date = hmDocument.Date;
            storeDocument.OperationDate = Factory.DbNow;
            storeDocument.DocumentDef = DocumentDef.Get(hmDocument.Name);
            storeDocument.Store = hmDocument.Store;
            // The definition type decides the second party. Type 106 takes a target store resolved
            // from ContractorId, and an unknown id leaves StoreTo unset; every other type takes
            // the contractor.
            if (((DocumentDef)storeDocument.DocumentDef).Type == 106)
            {
                var st = DbObject<Store>.Get(hmDocument.ContractorId);
                if (st != null)
                    storeDocument.StoreTo = st;
            }
            else
            {
                storeDocument.Contractor = hmDocument.Contractor;
            }
            storeDocument.Description = hmDocument.Description;

            AddEnovaStoreDocumentLines(hmDocument, storeDocument);

            // Totals are recalculated after all lines are added; nothing is saved here.
            storeDocument.RecalcValues(true);
            return storeDocument;
        }

        private static StoreDocumentLine AddStoreDocumentLine(HmDocumentLine line, double qty, decimal price)
        {
            // The quantity is made positive. Price uses the passed price, while NetValue is
            // computed from line.Price; for example, qty -3 with line.Price 10 gives Quantity 3
            // and NetValue 30.
            double quantity = Math.Abs(qty);

            var item = new StoreDocumentLine();

            //Document Line Props
            item.Article = line.Article;
            item.Description = line.Description;
            item.Quantity = quantity;
            item.Um = line.Um;

            item.Price = new CurrencyValue(price);
            item.NetValue = Convert.ToDecimal(line.Price * quantity);

            item.Date = Factory.DbNow;
            return item;
        }

        public static Result SaveStoreDocument(HMDocument hmDocument, StoreDocument storeDocument = null, DocumentState documentState = DocumentState.Approved)
        {
            // When no prepared document is passed, it is built from the header here.
            if (storeDocument == null)
                storeDocument = CreateStoreDocument(hmDocument);

            Result result = new Result();

            switch (documentState)
            {
                case DocumentState.Buffered:
                    result = storeDocument.SaveToBuffer();
                    break;
                case DocumentState.Approved:
                    result = storeDocument.Save();
                    break;
                // Queue saves nothing and returns an empty Result without setting Data.
                case DocumentState.Queue:
                    return result;
            }

            if (result.Succeed)
            {
                // After a successful save the document is reloaded by the returned id, so its
                // lines carry database Ids for the copy-back.
                storeDocument = DbObject<StoreDocument>.Get((result.Data as int?).GetValueOrDefault());

                result.Append(UpdateHmDocument(hmDocument, storeDocument));
                result.Append(UpdateHmDocumentLines(hmDocument, storeDocument));

            }
            // Data holds the reloaded document after success, or the unsaved built document after
            // failure.
            result.Data = storeDocument;
            return result;
        }

        /// <summary>
        /// A null document gives an empty Result. Otherwise its Id and number are copied onto the
        /// header and the header is saved, which also resaves every line through OnAfterSave.
        /// </summary>
        public static Result UpdateHmDocument(HMDocument hmDocument, INamedObject doc)
        {
            var result = new Result();
            if (doc == null)
                return result;
            hmDocument.ForeignId = doc.Id;
            hmDocument.Shortcut = doc.Shortcut;
            result.Append(hmDocument.Save());
            if (result.Succeed)
                result.AddInfo("Wystawiono dokument o numerze " + doc.Shortcut);
            return result;
        }

        /// <summary>
        /// aktualizacja danych dokumentu produkcyjnego przez dokument enova
        /// </summary>
        public static Result UpdateHmDocumentLines(HMDocument hmDocument, StoreDocument storeDocument)
        {
            Result result = new Result();
            if (storeDocument == null)
                return result;
            // HM lines and store lines are paired by position, so the i-th store line updates the
            // i-th HM line; null store lines are skipped.
            for (int i = 0; i < hmDocument.Lines.Count; i++)
            {
                var hDoc = hmDocument.Lines[i];
                var sdl = storeDocument.Lines[i];
                if (sdl == null)
                    continue;
                hDoc.Price = Convert.ToDouble(sdl.Price.Amount);
                hDoc.NetValue = Convert.ToDouble(sdl.NetValue);
                hDoc.ForeignId = sdl.Id;
                result.Append(hDoc.Save());
            }

            return result;
        }

        private static Result CheckItems(IEnumerable<Component> components)
        {
            var result = new Result();
            // A null or empty list passes. An error is raised only when no component has a
            // positive WorkOutputQty.
            if (components == null || !components.Any()) return result;

            if (!components.Any(component => component.WorkOutputQty > 0))
            {
                result.AddError("Brak wybranych indeksów do przeniesienia na Produkcję w toku!");
                return result;
            }

            return result;
        }

        /// <summary>
        /// Utworzenie dokumentu wydania na Produkcję w Toku.
        /// </summary>
        public static Result CreateWorkOutputDocument(string description, List<Component> components, Store outputStore)
        {
            var result = new Result();
            result += CheckItems(components);
            if (result.Fail)
                return result;
            // The work input store is required because its Id is passed as the contractor id,
            // which CreateStoreDocument reads as StoreTo when the definition's Type is 106.
            if (ManufactureModule.Settings.DefaultWorkInputStore == null)
            {
                result.AddError("Brak wybranego magazynu Produkcji w Toku!");
                return result;
            }
            var mgDoc = new HMDocument
                (HMDocumentKind.MG,
                    ManufactureModule.Settings.DefaultWorkOutputDocumentDef.Shortcut,
                    "",
                    outputStore,
                    ManufactureModule.Settings.DefaultWorkInputStore.Id,
                    description: description);
            var mgDocResult = mgDoc.Save();
            if (mgDocResult.Succeed)
            {
                foreach (var component in components.Where(component => component.WorkOutputQty > 0))
                {
                    // Only components with positive WorkOutputQty become lines, and their quantity
                    // is negated for output. For example, 5 becomes -5 here and 5 again in the
                    // store document line.
                    mgDoc.Lines.Add(component.CreateHmDocumentLine(outputStore, Convert.ToDouble(component.WorkOutputQty) * -1));
                }
                mgDocResult = mgDoc.Save();
                if (mgDocResult.Succeed)
                {
                    mgDocResult.AddInfo("Utworzono dokument Wydania do Produkcji w toku: " + mgDoc.Name);

                    mgDocResult.Append(SaveStoreDocument(mgDoc, documentState: DocumentState.Approved));
                    result += mgDocResult;
                    // Data is set only after both header saves succeed.
                    result.Data = mgDoc.Id;
                }

            }

            // A failed header save is merged only when the accumulated result still shows success,
            // so the failure reaches the caller.
            if (mgDocResult.Fail && result.Succeed)
                result += mgDocResult;
            return result;
        }

        /// <summary>
        /// Utworzenie dokumentu przyjęcia na Produkcję w Toku.
        /// </summary>
        public static Result CreateWorkInputDocument(string description, int parentId, IEnumerable<Component> components)
        {
            var result = new Result();
            result += CheckItems(components);
            if (result.Fail)
                return result;
            // The input counterpart: an Input header in the default work input store with no
            // contractor and positive quantities. Data gets the header Id right after the first
            // save.
            var mgDoc = new HMDocument
                (HMDocumentKind.MG,
                    ManufactureModule.Settings.DefaultWorkInputDocumentDef.Shortcut,
                    "",
                    ManufactureModule.Settings.DefaultWorkInputStore,
                    description: description) { Input = true };
            var mgDocResult = mgDoc.Save();
            result.Data = mgDoc.Id;
            if (mgDocResult.Succeed)
            {

                foreach (var component in components.Where(component => component.WorkOutputQty > 0))
                {
                    mgDoc.Lines.Add(component.CreateHmDocumentLine(ManufactureModule.Settings.DefaultWorkInputStore, Convert.ToDouble(component.WorkOutputQty)));
                }
                mgDocResult = mgDoc.Save();
                if (mgDocResult.Succeed)
                {
                    mgDocResult.AddInfo("Utworzono dokument Przyjęcia na Produkcję w toku: " + mgDoc.Name);

                    mgDocResult.Append(SaveStoreDocument(mgDoc, documentState: DocumentState.Approved));
                    result += mgDocResult;

                }

            }

            if (mgDocResult.Fail && result.Succeed)
                result += mgDocResult;
            return result;
        }

        public static Result CreateReservationDocument(BOMLineRes[] reservations, WorkOrder workOrder, Store store)
        {
            var result = new Result();
            if (reservations == null) return result;
            if (!reservations.Any()) return result;
            // The definition, series and contractor come from the output settings of the work
            // order type found by the order's name. The date is the earliest reservation date.
            var workOrderType = GetWorkOrderType(workOrder.Name);
            var issueDate = reservations.Min(issue => issue.Date);
            var HMDocument = new HMDocument
            (
                HMDocumentKind.MG,
                workOrderType.OutputType,
                workOrderType.OutputSeries,
                store,
                workOrderType.OutputContractorId,
                issueDate, "Rezerwacja składników Zlecenia " + workOrder.Shortcut);

            var savedDocument = HMDocument.Save();
            // When the header save fails, the failed save result is returned.
            if (savedDocument.Fail)
                return savedDocument;
            foreach (var issue in reservations)
            {
                // Each reservation line is priced at the article purchase price, with NetValue as
                // quantity times price. The reservation then points at the new header.
                var hmDocumentLine = issue.Item.CreateHmDocumentLine(store, Convert.ToDouble(issue.Quantity));
                hmDocumentLine.Price = Convert.ToDouble(issue.Item.ArticlePurchasePrice);
                hmDocumentLine.NetValue = hmDocumentLine.Quantity * hmDocumentLine.Price;
                HMDocument.Lines.Add(hmDocumentLine);
                issue.HMDocumentId = HMDocument.Id;
                result += issue.Save();
            }
            savedDocument = HMDocument.Save();
            if (savedDocument.Succeed)
            {
                savedDocument.AddInfo("Utworzono dokument magazynowy rezerwacji " + HMDocument.Name);
                result.Data = HMDocument.Id;
                // The store document is always saved as approved for reservations.
                savedDocument.Append(SaveStoreDocument(HMDocument, documentState: DocumentState.Approved));
            }
            result.Append(savedDocument);
            return result;
        }


        public static Result CreateUnReservationDocument(BOMLineRes[] reservations, WorkOrder workOrder, Store store)
        {
            var result = new Result();
            if (reservations == null || reservations.Any() == false) return result;
            var issueDate = (reservations.Any()) ? reservations.Min(issue => issue.Date) : Factory.DbNow;

            var workOrderType = GetWorkOrderType(workOrder.Name);
            // Mirrors CreateReservationDocument using the input type, series and supplier of the
            // work order type. The header is marked Input.
            var HMDocument = new HMDocument
            (
                HMDocumentKind.MG,
                workOrderType.InputType,
                workOrderType.InputSeries,
                store,
                workOrderType.InputSupplierId,
                issueDate, "Zwrot składników Zlecenia " + workOrder.Shortcut) { Input = true };




            var savedDocument = HMDocument.Save();
            if (savedDocument.Succeed)
            {
                foreach (var issue in reservations)
                {
                    var hmDocumentLine = issue.Item.CreateHmDocumentLine(store, Convert.ToDouble(issue.Quantity));
                    hmDocumentLine.Price = Convert.ToDouble(issue.Item.ArticlePurchasePrice);
                    hmDocumentLine.NetValue = hmDocumentLine.Quantity * hmDocumentLine.Price;
                    HMDocument.Lines.Add(hmDocumentLine);
                    issue.HMDocumentId = HMDocument.Id;
                    result += issue.Save();
                }
                savedDocument = HMDocument.Save();
                if (savedDocument.Succeed)
                {
                    savedDocument.AddInfo("Utworzono dokument magazynowy zwrotu " + HMDocument.Name);
                    result.Data = HMDocument.Id;
                    savedDocument.Append(SaveStoreDocument(HMDocument, documentState: DocumentState.Approved));
                }
                result.Append(savedDocument);
            }
            else
                result.Append(savedDocument);

            return result;
        }


        public static Result CreateIssueOutputDocument(IEnumerable<WorkOrderIssue> issues, WorkOrder workOrder, Store store, string documentType = "", string documentSeries = "", int? contractorId = null, string description = null)
        {
            var result = new Result();
            if (issues == null || issues.Any() == false) return result;
            // The order's own WorkOrderType is preferred, with a lookup by name as fallback.
            var workOrderType = workOrder.WorkOrderType ?? GetWorkOrderType(workOrder.Name);
            if (workOrderType.IsOutputContractorFromOrder)
            {
                if (workOrder.SalesOrderDocument != null)
                    contractorId = workOrder.SalesOrderDocument.ContractorId;
            }
            else
            {
                // The work order type's contractor overrides the passed contractorId unless it is
                // null.
                contractorId = workOrderType.OutputContractorId ?? contractorId;
            }
            if (String.IsNullOrEmpty(description))
                description = workOrder.Shortcut + " " + workOrder.SalesOrderDocument;
            // Explicit document type and series win when they are not empty. The date is the
            // latest issue date, unlike the input document, which takes the earliest.
            var hmDocument = new HMDocument(
                HMDocumentKind.MG,

                (String.IsNullOrEmpty(documentType)) ? workOrderType.OutputType : documentType,
                (!string.IsNullOrEmpty(documentSeries)) ? documentSeries : workOrderType.OutputSeries,
                store,
                contractorId,
                issues.Max(issue => issue.IssueDate),
                description);
            var savedDocument = hmDocument.Save();
            if (savedDocument.Succeed)
            {
                foreach (var issue in issues)
                {
                    if (issue.LotIssues != null && issue.LotIssues.Any())
                    {
                        foreach (var lotIssue in issue.LotIssues)
                        {
                            // One line per lot issue. The line quantity is the negated lot
                            // quantity, while the attached lot keeps the positive value; for
                            // example, lot quantity 4 gives line -4 and lot 4.
                            var hmDocumentLine = issue.CreateHmDocumentLine(store, true, Convert.ToDouble(-lotIssue.Quantity));
                            var item = new HMDocumentLot
                            {
                                LotId = lotIssue.LotId,
                                Lot = lotIssue.LotGroup?.Shortcut,
                                Shortcut = hmDocumentLine.Shortcut,
                                Quantity = Convert.ToDouble(lotIssue.Quantity)
                            };
                            hmDocumentLine.Lots.Add(item);
                            result.Append(SetLineProperties(hmDocumentLine, issue, hmDocument));
                        }
                    }
                    else
                    {
                        // Issues without lot issues get a single line built from the issue itself.
                        var hmDocumentLine = issue.CreateHmDocumentLine(store, true);
                        result.Append(SetLineProperties(hmDocumentLine, issue, hmDocument));
                    }
                }
                savedDocument = hmDocument.Save();
                if (savedDocument.Succeed)
                {
                    savedDocument.AddInfo("Utworzono dokument magazynowy wydania " + hmDocument.Name);
                    result.Data = hmDocument.Id;
                    var storeDocument = CreateStoreDocument(hmDocument);

                    if (workOrderType.OutputDocumentRelationDef != null)
                    {
                        var r = DocumentRelation.Create(workOrderType.OutputDocumentRelationDef, workOrder.SalesOrderDocument, storeDocument);
                        storeDocument.ChildRelations.Add(r);
                    }

                    // The save state comes from the work order type, so the document can be
                    // approved, buffered or queued.
                    savedDocument.Append(SaveStoreDocument(hmDocument, storeDocument, workOrderType.OutputDocumentState));

                }
                result.Append(savedDocument);
            }
            else
                result.Append(savedDocument);
            return result;
        }

        private static Result SetLineProperties(HmDocumentLine hmDocumentLine, WorkOrderIssue workOrderIssue, HMDocument hmDocument)
        {
            var result = new Result();
            // The net value follows the negative line quantity, and the issue cost is its
            // negation. For example, quantity -4 at price 10 gives NetValue -40 and Cost 40.
            hmDocumentLine.Price = Convert.ToDouble(workOrderIssue.Item.ArticlePurchasePrice);
            hmDocumentLine.NetValue = hmDocumentLine.Quantity * hmDocumentLine.Price;
            workOrderIssue.Cost = Convert.ToDecimal(hmDocumentLine.NetValue) * -1;
            hmDocumentLine.DocumentId = workOrderIssue.StoreDocumentId = hmDocument.Id;

            // Only issues that already exist are saved here, so a new issue supplies its current
            // Id value to WorkOrderIssueId.
            if (workOrderIssue.IsNew == false)
                result.Append(workOrderIssue.Save());

            hmDocumentLine.WorkOrderIssueId = workOrderIssue.Id;
            // The line is saved, then added to Lines so the next header save writes it again with
            // the header's UnitId and kind.
            hmDocumentLine.Save();
            hmDocument.Lines.Add(hmDocumentLine);
            return result;
        }


        public static double GetDocumentValue(int documentId)
        {
            // Sums the net values of all lines of the document loaded by id.
            return DbObject<HMDocument>.GetOrCreate(documentId).Lines.Sum(line => line.NetValue);
        }
    }
}
