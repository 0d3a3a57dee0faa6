/*
 * Presents each row of the Towary table as an article with its unit code and any linked
 * manufacturing Item, built by a custom query per SQL dialect; ItemType falls back to 0 when the
 * left join finds no Item. Article and Item are loaded lazily from Id and ItemId and cached in
 * fields, which Clear drops. The Set* methods all go through SetItem. SetItem either retypes and
 * saves the existing Item or creates and saves a new one, then assigns it through the Item setter
 * so bound views learn that Bom, AllowBom, HasItem and HasBom changed. Save writes only the cached
 * Item, and adding or deleting the article row itself is refused.
 */
using System;
using Hydra.Enova;
using Worm;
using System.Linq.Expressions;

namespace Lorvirix.Manufacture.Business
{
    [DbTable]
    [DbCustomQuery(QueryType.Select, @"SELECT {0} * FROM (SELECT A.Id, A.Kod Shortcut, A.Nazwa Name, I.Id ItemId, ISNULL(I.Type, 0) ItemType, Um.Kod Um FROM Towary A JOIN Jednostki Um ON Um.ID = A.Jednostka LEFT JOIN Manufacture.Item I ON I.HMItemID = A.ID) AS ArticleItem {1}", "MsSql")]
    [DbCustomQuery(QueryType.Select, @"SELECT * FROM (SELECT A.Id, A.Kod Shortcut, A.Nazwa Name, I.Id ItemId, IFNULL(I.Type, 0) ItemType, Um.Kod Um FROM Towary A JOIN Jednostki Um ON Um.ID = A.Jednostka LEFT JOIN Manufacture_Item I ON I.HMItemID = A.ID) AS ArticleItem {1} {0}", "MySql")]
    public class ArticleItem : DbObject<ArticleItem>
    {
        private Article _article;
        private Item _item;
        private DbSet<Item> _items;

        #region Properties

        [DbField] public String Shortcut { get; set; }

        [DbField] public String Name { get; set; }

        [DbField] public string Um { get; set; }

        [DbField(FieldFlags.Nullable)] public int? ItemId { get; set; }

        [DbField] public ItemType ItemType { get; set; }


        public Article Article
        {
            // The row Id is the article's own Id (A.Id in the query), so the article is fetched by
            // this object's Id.
            get { return _article ?? (_article = DbObject<Article>.Get(Id)); }
            set
            {
                _article = value;
                Id = _article.Id;
            }
        }

        public Item Item
        {
            get { return _item ?? (_item = DbObject<Item>.Get(ItemId)); }
            set
            {
                _item = value;
                // A null item clears ItemId, which leaves the row without a manufacturing index.
                ItemId = value?.Id;
                OnPropertyChanged(nameof(Item));
                OnPropertyChanged(nameof(Bom));
                OnPropertyChanged(nameof(AllowBom));
                OnPropertyChanged(nameof(HasItem));
                OnPropertyChanged(nameof(HasBom));
            }
        }

        /// <summary>
        /// Loaded once per instance; DeleteItem and Clear reset the cache so the next read queries
        /// again.
        /// </summary>
        public DbSet<Item> Items => _items ?? (_items = ArticleIdCommand.Load());

        private IDbObjectCommand<Item> ArticleIdCommand => DbObject<Item>.Where(i => i.ArticleId == Id);

        public BOM Bom
        {
            get { return Item?.DefaultBOM; }
            set
            {
                Item.DefaultBOM = value;
                OnPropertyChanged(nameof(Bom));
            }
        }

        /// <summary>
        /// Editing the Bom needs a stored Item of manufacture or phantom type; purchase, unused and
        /// instrumentation items, or an Item not yet saved, give false.
        /// </summary>
        public bool AllowBom => Item != null && !Item.IsNew &&
                                (Item.Type == ItemType.Manufacture || Item.Type == ItemType.Phantom);

        public bool HasItem => Item != null;


        public bool HasBom => Bom != null;

        #endregion

        #region Methods

        public Result SetUnused()
        {
            return SetItem(ItemType.Unused);
        }

        public Result SetProduct()
        {
            return SetItem(ItemType.Manufacture);
        }

        public Result SetPurchase()
        {
            return SetItem(ItemType.Purchase);
        }

        public Result SetPhantom()
        {
            return SetItem(ItemType.Phantom);
        }

        public Result SetInstrumentation()
        {
            return SetItem(ItemType.Instrumentation);
        }

        public Result DeleteItem()
        {
            // With no Item the result is null, and the null-conditional check below then skips the
            // cleanup.
            var retValue = Item?.Delete();
            if (retValue?.Succeed == true)
            {
                retValue.AddInfo("Usunięto indeks produkcyjny dla " + Article.Shortcut + ".");
                _items = null;
                // Going through the setter clears ItemId and raises the dependent change
                // notifications.
                Item = null;
            }

            return retValue;
        }

        private Result SetItem(ItemType type)
        {
            var item = Item;

            if (item != null)
            {
                Result retValue = new Result();

                // When the type is already the requested one, nothing is saved and an empty result
                // is returned.
                if (item.Type != type)
                {
                    // Reassigns the same instance only so that change notifications for the
                    // dependent properties fire before the type changes.
                    Item = item;
                    Item.Type = type;
                    retValue += Item.Save();
                    if (!retValue.Succeed)
                        return retValue;
                    return retValue.AddInfo("Zmieniono typ " + Article.Shortcut + " na " + type.GetDescription() + ".");
                }

                return retValue;
            }

            else
            {
                // With no Item yet, a new one is built for this article with the requested type;
                // it is assigned only after a successful save, so a failed save leaves Item null.
                item = new Item()
                {
                    Article = this.Article,
                    Type = type
                };

                var retValue = item.Save();
                if (retValue.Succeed)
                {
                    retValue.AddInfo("Utworzono Indeks produkcyjny " + item.Shortcut);
                    Item = item;
                }

                return retValue;
            }
        }

        public override Result Save()
        {
            var retValue = new Result();

            if (IsNew)
            {
                // Article rows cannot be created here; an error result is returned and nothing is
                // saved.
                retValue.AddError("Obiekt programu Handlowego nie można dodawać.");
                return retValue;
            }

            // Reads the field, not the property, so saving never lazily loads an Item that was
            // never read.
            if ((_item != null))
                retValue += _item.Save();

            return retValue;
        }

        protected override void OnBeforeDelete(Result result)
        {
            // Adding an error here blocks every delete of this row.
            result.AddError("Obiekt programu Handlowego nie można usunąć.");
        }

        public override void Clear()
        {
            base.Clear();
            _item = null;
            _items = null;
        }

        #endregion
    }
}
