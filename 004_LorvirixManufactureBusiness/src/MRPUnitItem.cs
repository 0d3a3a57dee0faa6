/*
 * Links unit-scoped records to a catalogue entry through ItemId, which can be read as either a
 * Product or an Item, each lazily loaded from that same id. Assigning either one stores its id and
 * copies its unit of measure into Um. Assigning a Product also drops the cached Item so that it
 * reloads for the new id.
 */
using Worm;
using Worm.Attachments;

namespace Lorvirix.Manufacture.Business
{
    public abstract class MRPUnitItem<T> : MRPUnitBase<T> where T : MRPUnitItem<T>, new()
    {
        [DbField(FieldFlags.System)]
        public int ItemId
        {
            get => _itemId; set
            {
                _itemId = value;
                OnPropertyChanged(nameof(Item));
            }
        }
        private int _itemId;

        [DbField(10, FieldFlags.View)]
        public string Um
        {
            get => _um;
            set => Set(ref _um, value);
        }
        private string _um;

        internal Product _product = null;
        public Product Product
        {
            get => _product ?? (_product = DbObject<Product>.GetOrCreate(ItemId));
            set
            {
                _product = value;
                // A null product resets ItemId to ZeroId instead of keeping the old id.
                ItemId = _product?.Id ?? ZeroId;
                SetProduct();
                OnPropertyChanged(nameof(Product));
            }
        }
        internal Item _item = null;
        public Item Item
        {
            get => _item ?? (_item = DbObject<Item>.GetOrCreate(ItemId));
            set
            {
                _item = value;
                // Assigning null only clears the cache; ItemId and Um keep their values, so the
                // next read loads the same item again.
                if (_item == null)
                    return;
                ItemId = _item.Id;
                SetItem();
            }
        }
        internal virtual void SetItem()
        {
            if (Item == null)
                return;
            Um = Item.Um;
        }
        internal virtual void SetProduct()
        {
            if (Product == null)
                return;
            Um = Product.Um;
            _item = null;
        }

        public override void Clear()
        {
            base.Clear();
            _item = null;
            _product = null;
        }

        public override string ToString()
        {
            return Product != null ? Product.Shortcut : base.ToString();
        }
    }
}
