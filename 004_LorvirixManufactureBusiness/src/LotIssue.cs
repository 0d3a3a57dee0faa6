/*
 * Persists the allocation of a quantity from a stock lot (a store document line) to a work order
 * issue, together with item, article, store and an optional lot group. Each reference is stored as
 * an id column and exposed through a lazily loaded, cached property whose setter also writes the
 * id. Setting WorkOrderIssue cascades into Item and Store, and setting Item cascades into Article;
 * setting Article picks an Item only when none is set yet. Clear drops every cached reference so
 * later reads reload them from the ids.
 */
using System;
using System.Linq.Expressions;
using Hydra.Enova;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    [DbTable("LotIssue")]
    public class LotIssue : MRPBase<LotIssue>
    {
        /// <summary>
        /// Cached related objects; each is filled on the first get and replaced by its setter or
        /// reset by Clear.
        /// </summary>
        private WorkOrderIssue _workOrderIssue;
        private StoreDocumentLine _lot;
        private LotGroup _lotGroup;
        private Item _item;
        private Article _article;
        private Store _store;

        [DbField(FieldFlags.Index)]
        public int WorkOrderIssueId { get; set; }

        [DbField(FieldFlags.Null | FieldFlags.Index)]
        public int? LotId { get; set; }

        [DbField(FieldFlags.Index)]
        public int ArticleId { get; set; }

        [DbField(FieldFlags.Index)]
        public int ItemId { get; set; }

        [DbField]
        public decimal Quantity { get; set; }

        [DbField(FieldFlags.Index)]
        public int StoreId { get; set; }

        public WorkOrderIssue WorkOrderIssue
        {
            get { return _workOrderIssue ?? (_workOrderIssue = DbObject<WorkOrderIssue>.GetOrCreate(WorkOrderIssueId)); }
            set
            {
                _workOrderIssue = value;
                // Assigning null only zeroes the id; Item and Store keep whatever they held
                // before.
                if (_workOrderIssue != null)
                {
                    WorkOrderIssueId = _workOrderIssue.Id;
                    Item = _workOrderIssue.Item;
                    Store = _workOrderIssue.Store;
                }
                else
                {
                    WorkOrderIssueId = ZeroId;
                }
            }
        }

        public StoreDocumentLine LotDocumentLine
        {
            get { return _lot ?? (_lot = DbObject<StoreDocumentLine>.GetOrCreate(LotId)); }
            set
            {
                _lot = value;
                // LotId is a nullable column, so a null lot stores NullId, whereas the other
                // references fall back to ZeroId.
                LotId = _lot?.Id ?? NullId;
            }
        }

        [DbField(FieldFlags.Null)]
        public string LotGroupShortcut { get; set; }

        public LotGroup LotGroup
        {
            get
            {
                // Resolved from the shortcut and the current Article, so the article set before
                // the first read decides which group is loaded.
                return _lotGroup ?? (_lotGroup = LotGroup.GetOrCreate(LotGroupShortcut, Article));
            }
            set
            {
                _lotGroup = value;
                LotGroupShortcut = _lotGroup?.Shortcut;
                // Setting the group overwrites ArticleId and drops the cached _article.
                ArticleId = _lotGroup?.ArticleId ?? ZeroId;
                _article = null;
            }
        }

        public Item Item
        {
            get { return _item ?? (_item = DbObject<Item>.GetOrCreate(ItemId)); }
            set
            {
                _item = value;
                if (_item != null)
                {
                    ItemId = _item.Id;
                    // ItemId is written before Article is assigned, so the Article setter sees an
                    // item already chosen and does not search for another one.
                    Article = _item.Article;
                }
                else
                {
                    ItemId = ZeroId;
                }
            }
        }

        public Article Article
        {
            get { return _article ?? (_article = DbObject<Article>.GetOrCreate(ArticleId)); }
            set
            {
                _article = value;
                if (_article != null)
                {
                    ArticleId = _article.Id;
                    // Only when no item is chosen yet: queries an item of this article and assigns
                    // it through the Item setter, which writes ItemId and assigns Article again;
                    // that second pass skips this branch because ItemId is then set.
                    if (ItemId == ZeroId)
                    {
                        Item = Item.Where(itm => itm.ArticleId == ArticleId).Get();
                    }
                }
                else
                {
                    ArticleId = ZeroId;
                }
            }
        }

        public Store Store
        {
            get
            {
                return _store ?? (_store = DbObject<Store>.GetOrCreate(StoreId));
            }
            set
            {
                _store = value;
                StoreId = _store?.Id ?? ZeroId;
            }
        }

        public string LocationShortcut { get; set; }

        protected override void OnBeforeSave(Result result)
        {
            // Neither check returns early, so a missing issue and a bad quantity are reported
            // together; zero and negative quantities are both rejected.
            if (WorkOrderIssueId == ZeroId)
            {
                result.AddError("Nie wybrano Rozliczenia Zlecenia do alokacji dostawy!");
            }

            if (Quantity <= 0)
            {
                result.AddError("Nie podano ilości do alokacji dostawy w Rozliczeniu Zlecenia!");
            }
        }

        public override void Clear()
        {
            // The cached lot group is reset here as well.
            base.Clear();
            // Every navigation cache is dropped after base.Clear, so the next read of each
            // property fetches it again from its id column.
            _lotGroup = null;
            _article = null;
            _item = null;
            _lot = null;
            _store = null;
            _workOrderIssue = null;
        }

        public static IDbObjectCommand<LotIssue> Select(WorkOrderIssue workOrderIssue)
        {
            // Filters by the issue's id and, through OnLoad, presets each loaded row's cached
            // issue to the passed instance, so reading WorkOrderIssue on those rows does not fetch
            // it again.
            return Where(lot => lot.WorkOrderIssueId == workOrderIssue.Id)
                .OnLoad(li => li._workOrderIssue = workOrderIssue);
        }
    }
}
