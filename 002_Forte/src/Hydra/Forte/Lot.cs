using System;
using Hydra.Core;
using Worm;

namespace Hydra.Forte
{
    /// <summary>
    /// A lot (delivery) of an article in a store: the same row as Hydra.Enova's LotGroup (table Partie), so each
    /// converts to the other by Id; what remains of it is available, and it counts as valued (Accepted 1).
    /// </summary>
    [DbTable("Dostawy", Schema = "")]
    [DbCustomQuery(QueryType.Select, "SELECT {0} * FROM (SELECT Id, Kod, Towar, Magazyn, Ilosc, Ilosc AS Dostepne, 1 AS Zatwierdzona, Data FROM Partie) AS Dostawy {1}", "MsSql")]
    [DbCustomQuery(QueryType.Select, "SELECT * FROM (SELECT Id, Kod, Towar, Magazyn, Ilosc, Ilosc AS Dostepne, 1 AS Zatwierdzona, Data FROM Partie) AS Dostawy {1} {0}", "MySql")]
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

        public static implicit operator Enova.LotGroup(Lot lot) => lot == null ? null : DbObject<Enova.LotGroup>.Get(lot.Id);
    }
}
