/*
 * Stores one lot entry of a document line and lazily resolves its document, its parent line, the
 * store line named by LotId and its lot group, caching each. Lots loaded through Load share the
 * given line object and its document.
 */
using Worm;
using Worm.Features;
using Hydra.Core;
using Hydra.Enova;

namespace Lorvirix.Manufacture.Business
{
	[DbTable("HMDocumentLot", null, default(TableFlags))]
	public class HMDocumentLot : MRPUnitBase<HMDocumentLot>
	{
        #region Propeties

        [DbField(FieldFlags.NotNull)]
        public int DocumentId { get; set; }

        [DbField(FieldFlags.NotNull)]
        public int DocumentLineId { get; set; }


        [DbField(255, FieldFlags.Safe)]
		public string Lot { get; set; }

		[DbField(100, FieldFlags.Safe)]
		public string Shortcut { get; set; }

		[DbField]
		public double Quantity { get; set; }

		[DbField(FieldFlags.Safe)]
		public int? LotId { get; set; }
        #endregion Propeties

        #region Relations

	    private StoreDocumentLine _lot;
        public StoreDocumentLine LotDocumentLine 
	    {
		    // LotId is nullable, and GetOrCreate is called on the nullable id itself.
		    get { return _lot ?? ( _lot = LotId.GetOrCreate<StoreDocumentLine>() ); }
	    }

        private LotGroup _lotGroup;
		public LotGroup LotGroup
	    {
		    // The lot group is keyed by the lot text and the parent line's article, so the first
		    // access may load the parent line and its article.
		    get { return _lotGroup ?? ( _lotGroup = LotGroup.GetOrCreate( Lot, DocumentLine.Article ) ); }
        }

        private HMDocument _hmDocument;
		public HMDocument Document
		{
			get
			{
				return _hmDocument ?? (_hmDocument = GetOrCreate<HMDocument>( DocumentId ));
			}
			set
			{
				_hmDocument = value;

                if( _hmDocument != null )
                {
                    DocumentId = _hmDocument.Id;
                    // The lot takes the document's unit together with its Id.
                    UnitId = _hmDocument.UnitId;
                }
                else
                    DocumentId = ZeroId;

			}
        }

        private HmDocumentLine _documentLine;
        public HmDocumentLine DocumentLine
        {
            get { return _documentLine ?? (_documentLine = DocumentLineId.GetOrCreate<HmDocumentLine>()); }
        }

        #endregion

        public override void Clear()
		{
			base.Clear();

			// The cached document, lot group and lot document line are reset; the cached parent
			// line stays.
			_hmDocument = null;
			_lotGroup = null;
			_lot = null;
		}

        public static DbSet<HMDocumentLot> Load(HmDocumentLine hmLine)
        {
            return Where(lot => lot.DocumentLineId == hmLine.Id)
                .OnLoad(lot =>
                {
                    lot._documentLine = hmLine;
                    // Reading hmLine.Document once per loaded lot gives all lots the line's cached
                    // document object.
                    lot._hmDocument = hmLine.Document;
                })
                .Load();
        }


    }
}
