/*
 * Stand is a rack identified by a shortcut and an EAN and typed by a StandDef. On its first save
 * it generates any missing shortcut or EAN from the next expected id. Stands are attached to sales
 * orders or order lines through StandLink rows, and duplicate checks consider planned links only.
 * Moves and stock views are delegated to StandOperation.
 */
namespace Lorvirix.Manufacture.Location
{
    using Hydra.Enova;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using Lorvirix.Manufacture.Business;
    using Worm;

    public class Stand : DbObject<Stand>
    {
        public Stand() {}

        /// <summary>
        /// Only the definition is set, and Shortcut and Ean are generated later in OnBeforeSave.
        /// </summary>
        public Stand(StandDef def) {
            this.Definition = def;
        }

        [DbField(FieldFlags.Required | FieldFlags.Indexed)]
        public string Shortcut { get; set; }

        [DbField(FieldFlags.Unique)]
        public string Ean { get; set; }

        [DbField(FieldFlags.Indexed | FieldFlags.Required)]
        public int DefinitionId { get; set; }

        [DbField(FieldFlags.Required | FieldFlags.Nullable)]
        public int? ContractorId { get; set; }

        private Contractor _contractor;
        public Contractor Contractor {
            get => this._contractor ?? (this._contractor = DbObject<Contractor>.Get(this.ContractorId));
            set {
                this._contractor = value;
                this.ContractorId = this._contractor?.Id ?? DbObject.NullId;
            }
        }

        private StandDef _definition;
        public StandDef Definition {
            get => this._definition ?? (this._definition = DbObject<StandDef>.Get(this.DefinitionId));
            set {
                this._definition = value;
                this.DefinitionId = this._definition?.Id ?? DbObject.ZeroId;
            }
        }

        public bool IsEmpty { get; set; }

        protected override void OnBeforeSave(Result result)
        {
            var def = this.Definition;
            // Codes are generated only for new stands that have a definition, and only when empty,
            // so explicit values are kept.
            if (this.IsNew && (def != null))
            {
                // The id is predicted as MAX(Id) + 1. For example, if the highest existing id is
                // 41, the id is 42 and the EAN becomes "ST0000042".
                var id = this.GetNextId();
                if (string.IsNullOrEmpty(this.Shortcut))
                {
                    // The shortcut is "ST", followed by the ShortName from the DisplayAttribute on
                    // the StandAi member named by def.Ai, then the stand type's shortcut, then the
                    // id padded to seven digits.
                    this.Shortcut = $"ST{typeof(StandAi).GetMember(def.Ai.ToString()).First().GetAttribute<DisplayAttribute>().ShortName}{def.Type.Shortcut}{id:D7}";
                }
                if (string.IsNullOrEmpty(this.Ean))
                {
                    this.Ean = $"ST{id:D7}";
                }
                // Returnable stands without an article matching their shortcut only produce a
                // warning, and saving continues.
                if (def.Ai == StandAi.Returnable && !this.ArticleExists())
                {
                    result.AddWarning($"Brak towaru o kodzie EAN={Ean} w programie handlowym.");
                }
            }
            base.OnBeforeSave(result);
        }

        private int GetNextId() => Stand.All().GetScalar<int>("MAX(Id)") + 1;

        public bool ArticleExists() => this.Article != null;

        public Article Article => Hydra.Enova.NamedEnovaObject<Article>.Get(this.Shortcut);

        public static Stand Get(string shortuct) => DbObject<Stand>.Get(s => s.Shortcut == shortuct);

        public static Stand GetByEan(string ean) => DbObject<Stand>.Get(s => s.Ean == ean);


        /// <summary>
        /// Recomputed on every access from the operations after the last dump.
        /// </summary>
        public List<StandOperation> Stocks => StandOperation.LoadStocks(this, this.LastDump);

        public StandOperation LastDump => StandOperation.GetDump(this);

        public static Result Move(Stand source, Stand target, WorkOrderLine workOrderLine, double quantity)
        {
            var result = new Result();

            // StandOperation.Add appends its outcome into the shared result that Move returns.
            StandOperation.Add(source, target, workOrderLine, quantity, result);

            return result;
        }

        public Result AddLink(SalesOrderLine salesOrderLine, int? qty = null)
        {
            // A line cannot be linked if this stand already has a planned link to the line's whole
            // document.
            if (!(this.GetLink(salesOrderLine.MainDocument, StandParent.Document) is null))
            {
                return new Result().AddError($"Stojak '{this.Shortcut}' został już przypisany przypisany do dokumentu {salesOrderLine.MainDocument.Shortcut}.");
            }

            return this.AddLink(salesOrderLine, StandParent.DocumentLine, qty);
        }

        public Result AddAssignedLink(StoreDocumentLine salesOrderLine, int? qty = null)
        {
            // Skips the document-level check and creates an Assigned link. The duplicate check in
            // AddLink sees only planned links.
            return this.AddLink(salesOrderLine, StandParent.DocumentLine, qty, LinkType.Assigned);
        }

        public Result AddLink(SalesOrder salesOrder, int? qty = null)
        {
            // The whole order cannot be linked if any of its lines already has a planned link to
            // this stand.
            var linkedLine = salesOrder.Lines.Where(salesOrderLine => !(this.GetLink(salesOrderLine, StandParent.DocumentLine) is null))
                            .FirstOrDefault();
            if (!(linkedLine is null)) 
            {
                return new Result().AddError($"Stojak '{this.Shortcut}' został już przypisany przypisany do pozycji {linkedLine.OrdinalNo} dokumentu {linkedLine.MainDocument.Shortcut}.");
            }

            return this.AddLink(salesOrder, StandParent.Document, qty);
        }

        public Result AddLink(IEnovaObject parent, StandParent parentType, int? qty, LinkType type = LinkType.Planned)
        {
            var result = new Result();
            // Only an existing planned link for the same parent counts as a duplicate.
            var link = this.GetLink(parent, parentType);
            if (link != null)
            {
                return result.AddError($"Pozycja '{parent}' przypisana już do stojaka '{this.Shortcut}'");
            }
            result.Append(StandLink.Create(this, parentType, parent, qty, type));
            return result;
        }

        /// <summary>
        /// Compares the parent's id with DocumentId or DocumentLineId, depending on parentType.
        /// </summary>
        private StandLink GetLink(IDbObject parent, StandParent parentType) => (parentType == StandParent.Document)
                                                                                ? this.ParentLinks.Where(pr => (pr.DocumentId == parent.Id)
                                                                                                                && (pr.Type == LinkType.Planned)).Get()
                                                                                :  this.ParentLinks.Where(pr => (pr.DocumentLineId == parent.Id)
                                                                                                                && (pr.Type == LinkType.Planned)).Get();
        public IDbObjectCommand<StandLink> ParentLinks => StandLink.Where(pr => pr.StandId == this.Id);


        public override string ToString() => this.Shortcut;

        /// <summary>
        /// Returns stands that have planned links either to the work order's sales order line or to
        /// that line's whole sales order. Ids from both link kinds are merged and de-duplicated
        /// before loading.
        /// </summary>
        public static DbSet<Stand> Load(WorkOrderLine workOrderLine)
        {
            var salesOrderLineId = workOrderLine.SalesOrderLine.Id;
            var salesOrderId = workOrderLine.SalesOrderLine.DocumentId;
            var firstStandList = StandLink.Where(sl => (sl.Type == LinkType.Planned) && (sl.DocumentLineId == salesOrderLineId)).GetVector<int>(nameof(StandLink.StandId));
            var secondStandList = StandLink.Where(sl => (sl.Type == LinkType.Planned) && (sl.DocumentId == salesOrderId)).GetVector<int>(nameof(StandLink.StandId));
            var ids = firstStandList.Concat(secondStandList).Distinct();
            return Stand.WhereIn(s => s.Id, ids).Load();
        }
    }
}
