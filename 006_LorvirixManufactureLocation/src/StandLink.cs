/*
 * StandLink ties a stand either to a whole document or to a single document line, with an optional
 * quantity and a link type. Create builds and saves a link in one call, and Load finds the planned
 * links relevant to one sales order line.
 */
namespace Lorvirix.Manufacture.Location
{
    using Hydra.Enova;
    using System;
    using System.Linq.Expressions;
    using Lorvirix.Manufacture.Business;
    using Worm;

    public class StandLink : DbObject<StandLink>
    {
        public StandLink() { }

        private StandLink(Stand stand, StandParent parentType, IDbObject parent, int? qty, LinkType type)
        {
            this.Stand = stand;
            // Only one of DocumentId and DocumentLineId is set, chosen by parentType. Any other
            // parentType value leaves both null.
            switch (parentType)
            {
                case StandParent.Document:
                    this.DocumentId = parent.Id;
                    break;
                case StandParent.DocumentLine:
                    this.DocumentLineId = parent.Id;
                    break;
                default:
                    break;
            }
            this.Type = type;
            this.Quantity = qty;
        }

        [DbField(FieldFlags.Required | FieldFlags.Indexed)]
        public int StandId { get; set; }

        [DbField(FieldFlags.Required | FieldFlags.Nullable)]
        public int? DocumentId { get; set; }

        [DbField(FieldFlags.Required | FieldFlags.Nullable)]
        public int? DocumentLineId { get; set; }

        [DbField(FieldFlags.Nullable)]
        public int? Quantity { get; set; }

        [DbField(FieldFlags.Required)]
        public LinkType Type { get; set; }

        private Stand _stand;
        public Stand Stand {
            get => this._stand ?? (this._stand = DbObject<Stand>.Get(this.StandId));
            set {
                this._stand = value;
                // A null stand stores DbObject.ZeroId, not null.
                this.StandId = this._stand?.Id ?? DbObject.ZeroId;
            }
        }

        public static Result Create(Stand stand, StandParent parentType, IDbObject parent, int? qty, LinkType type = LinkType.Planned)
        {
            var link = new StandLink(stand, parentType, parent, qty, type);
            return link.Save();
        }

        /// <summary>
        /// Matches planned links made either to the line's whole document or to the line itself.
        /// </summary>
        public static DbSet<StandLink> Load(SalesOrderLine salesOrderLine) => Where(sl => (sl.Type == LinkType.Planned)
                                                                                    && ((sl.DocumentId == salesOrderLine.DocumentId)
                                                                                        || (sl.DocumentLineId == salesOrderLine.Id))).Load();
    }
}
