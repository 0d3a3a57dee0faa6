/*
 * Maps a stored document line to its table and lazily resolves the related document, article,
 * store line, work order issue and lots, caching each object in a private field. The Document and
 * Article setters copy identifiers and article text into the line's own columns, so assigning them
 * keeps those columns consistent. After a save, any lots that were loaded take this line's
 * identifiers and are saved with it. Deleting the line deletes its lots, and Clear drops the
 * cached relations so they are read again on the next access.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Worm;
using Worm.Features;
using Hydra.Core;
using Hydra.Enova;

namespace Lorvirix.Manufacture.Business
{
	[DbTable("HMDocumentLine", null, default(TableFlags) )]
	public class HmDocumentLine : MRPUnitBase<HmDocumentLine>
    {
        private DbSet<HMDocumentLot> _lots;
        private HMDocumentLot _lineLot;
        private WorkOrderIssue _workOrderIssue;

		#region Propeties
        [DbField( FieldFlags.NotNull )]
        public int ForeignId { get; set; }

        [DbField(FieldFlags.NotNull)]
		public int DocumentId { get; set; }

		[DbField(FieldFlags.NotNull)]
		public int ArticleId { get; set; }

        [DbField(100, FieldFlags.Mandatory)]
		public string Shortcut { get; set; }

        [DbField]
        public double Quantity { get; set; }

        [DbField(10, FieldFlags.Safe)]
        public string Um { get; set; }

		[DbField(int.MaxValue, FieldFlags.Safe)]
		public string Description { get; set; }

        [DbField(255, FieldFlags.Safe)]
        public string Lot { get; set; }

		[DbField]
		public double Price { get; set; }

		[DbField]
		public double NetValue { get; set; }

		[DbField(FieldFlags.NotNull)]
		public int StoreId { get; set; }

        [DbField(FieldFlags.NotNull)]
        public HMDocumentKind DocumentKind { get; set; }

        [DbField(FieldFlags.NotNull)]
        public int WorkOrderIssueId { get; set; }
        

        public DbSet<HMDocumentLot> Lots
		{
            get
            {
                // Lots loaded here come with this line and its document preset, and reading Lots
                // is what makes OnAfterSave include them.
                return _lots ?? (_lots = HMDocumentLot.Load(this));
            }
		}

        public HMDocumentLot LineLot
        {
            get
            {
                // A single lot found by this line's Id, cached apart from Lots; Clear does not
                // reset _lineLot or _workOrderIssue, so both keep their first result.
                return _lineLot ??
                       ( _lineLot = Worm.DbObject<HMDocumentLot>.Get( lot => lot.DocumentLineId == Id ) );
            }
        }

		#endregion Propeties

        public WorkOrderIssue WorkOrderIssue
        {
            get { return _workOrderIssue ?? (_workOrderIssue = Worm.DbObject<WorkOrderIssue>.Get(WorkOrderIssueId)); }
        }
        #region Relations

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
                    // UnitId follows the document, so a line assigned to a document takes that
                    // document's unit.
                    UnitId = _hmDocument.UnitId;
                }
                else
                    DocumentId = ZeroId;
			}
		}

		private Article _article;
		public Article Article
		{
			get
			{
				return _article ?? (_article = GetOrCreate<Article>( ArticleId ));
			}
			set
			{
                _article = value;
                ArticleId = _article?.Id ?? ZeroId;
                if ( _article != null )
				{
					ArticleId = _article.Id;
					Shortcut = _article.Shortcut;
					Description = _article.Name;
					Um = _article.Um;
                    
                }
				else
				{
					ArticleId = ZeroId;
					// Removing the article also empties the copied text; the chained assignment
					// sets all three fields to an empty string.
					Description = Um = Shortcut = string.Empty;
				}
			}
		}

		private StoreDocumentLine _storeDocumentLine;
		public StoreDocumentLine StoreDocumentLine
		{
			get
			{
				return _storeDocumentLine ?? (_storeDocumentLine = GetOrCreate<StoreDocumentLine>(ForeignId));
			}
		}

		#endregion Relations

		#region Feature

		private Dictionary<string, object> _nativeFeatures;
		public Dictionary<string, object> NativeFeatures
		{
			get { return _nativeFeatures ?? (_nativeFeatures = new Dictionary<string, object>()); }
		}

		#endregion Feature

		protected override void OnAfterSave(Result result)
		{
			base.OnAfterSave( result );

			// Only lots already held in _lots are saved; if Lots was never read, nothing happens
			// here. For example, a new line with two lots added to Lots is saved first, gets its
			// Id, and both lots then receive that Id as DocumentLineId.
			if( _lots != null )
			{
				foreach( HMDocumentLot lot in _lots )
				{
					lot.DocumentLineId = Id;
					lot.DocumentId = DocumentId;
					lot.UnitId = UnitId;
				}

				result.Append( _lots.Save() );
			}
		}
		protected override void OnAfterDelete(Result result)
		{
			base.OnAfterDelete( result );

			// This uses Lots rather than _lots, so uncached lots are loaded from the database
			// first and then deleted. The outcome is appended to the same result.
			result.Append( Lots.Delete() );
		}

		public override void Clear()
		{
			base.Clear();

			_article = null;
			_hmDocument = null;
			_lots = null;
			_storeDocumentLine = null;
		}

        public static IDbObjectCommand<HmDocumentLine> Select( WorkOrderIssue workOrderIssue )
        {
            // OnLoad presets the given issue on each loaded line, so the WorkOrderIssue getter
            // does not query it again per line.
            return Where( line => line.WorkOrderIssueId == workOrderIssue.Id ).OnLoad( hdl => hdl._workOrderIssue = workOrderIssue );
        }


		public static DbSet<HmDocumentLine> Load(HMDocument hmDocument)
		{
			// Each loaded line shares the passed document object instead of loading its own copy.
			return Where(line => line.DocumentId == hmDocument.Id)
				.OnLoad(hml => hml._hmDocument = hmDocument)
				.Load();
		}
    }
}
