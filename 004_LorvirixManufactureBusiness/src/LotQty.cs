/*
 * Pairs a lot with a quantity and lazily finds the Item whose ArticleId equals the lot's
 * ArticleId.
 */
using Hydra.Core;

namespace Lorvirix.Manufacture.Business
{
    public class LotQty
    {
        public LotQty(ILot lot, decimal qty)
        {
            Lot = lot;
            Quantity = qty;
        }

        public ILot Lot { get; set; }
        public decimal Quantity { get; set; }

        private Item _item;
        public Item Item
        {
            get
            {
                // A null lookup result is not cached, so each later access queries again. A null
                // Lot throws here.
                if (_item == null)
                {
                    var articleId = Lot.ArticleId;
                    _item = Worm.DbObject<Item>.Get(it => it.ArticleId == articleId);
                }
                return _item;
            }
        }
    }
}
