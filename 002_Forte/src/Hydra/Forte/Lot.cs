using System;
using Hydra.Core;
using Worm;

namespace Hydra.Forte
{
    /// <summary>A Forte delivery (lot) of an article in a store (table Dostawy); Accepted is 1 once valued.</summary>
    [DbTable("Dostawy", Schema = "")]
    public class Lot : DbObject<Lot>, ILot
    {
        [DbField("Kod", 50)]
        public string Shortcut { get; set; }

        [DbField("Towar", FieldFlags.Indexed)]
        public int ArticleId { get; set; }

        [DbField("Magazyn")]
        public int StoreId { get; set; }

        [DbField("Ilosc", 18, 4)]
        public double Quantity { get; set; }

        [DbField("Dostepne", 18, 4)]
        public double Available { get; set; }

        [DbField("Zatwierdzona")]
        public short Accepted { get; set; }

        [DbField("Data")]
        public DateTime Date { get; set; }

        public Article Article => DbObject<Article>.Get(ArticleId);

        IArticle ILot.Article => Article;
    }
}
