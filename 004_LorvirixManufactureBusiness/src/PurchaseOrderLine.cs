/*
 * Reads purchase order lines through a custom query that attaches each line's header dates and a
 * computed remaining quantity, and exposes the header, contractor, article and item as lazily
 * fetched objects. Each foreign object is fetched once on first access and cached in its field;
 * Contractor, VatValue and GrossValue all go through MainDocument. Load fetches the lines for one
 * article and presets their cached article.
 */
using System;
using Hydra.Core;
using Hydra.Enova;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    // Both provider queries wrap a subquery so the {1} filter can use its computed columns.
    // Pozostalo is the stored quantity minus the summed quantity of related lines grouped by
    // parent document and Ident. It is set to 0 when the result is negative or when the listed
    // settlement or status values match. For example, 10 stored and 4 related gives 6, 12 related
    // gives 0, and no related rows gives 10 through the null-to-zero call. Only headers with the
    // fixed Kategoria value are joined.
    [DbTable( @"PozycjeDokHan", Flags = TableFlags.WitholdVirtualFields )]
    [DbCustomQuery( QueryType.Select, @"SELECT {0} * FROM (SELECT p.CenaSymbol, p.WspolczynnikNum, p.WspolczynnikDen, d.NumerPelny, p.Id, p.Dokument, p.Ident, Lp, Nazwa, Towar, IloscValue, IloscSymbol, p.Opis, p.IloscMagazynuValue, p.IloscMagazynuSymbol, p.SumaNetto, p.SumaVat, p.SumaBrutto, p.CenaValue, p.Rabat, CONVERT(datetime, d.Data, 121) as Data, CONVERT(datetime, d.DostawaTermin, 121) as DostawaTermin, d.TerminRozliczenia, CASE WHEN rozl.Rozliczenie IN (2, 3, 5) OR p.StatusPozycji = 1 OR (p.IloscMagazynuValue - ISNULL(rozl.iloscRozl, 0)) < 0 THEN 0 ELSE p.IloscMagazynuValue - ISNULL(rozl.iloscRozl, 0) END as Pozostalo FROM PozycjeDokHan AS p INNER JOIN DokHandlowe AS D ON p.Dokument = d.Id and d.Kategoria=303 LEFT JOIN (SELECT r.Rozliczenie, pr.NadrzednyDok, pr.NadrzednaIdent, SUM(pr.IloscMagazynuValue) iloscRozl FROM RelacjeHandlowe as r JOIN PozRelHandlowej as pr on pr.Relacja = r.ID GROUP BY r.Rozliczenie, pr.NadrzednyDok, pr.NadrzednaIdent) as rozl On rozl.NadrzednyDok = p.Dokument AND rozl.NadrzednaIdent = p.Ident) as PozycjeDokHan {1} ORDER BY NumerPelny, Lp", Provider = "MsSql" )]
    [DbCustomQuery( QueryType.Select, @"SELECT * FROM (SELECT p.CenaSymbol, p.WspolczynnikNum, p.WspolczynnikDen, d.NumerPelny, p.Id, p.Dokument, p.Ident, Lp, Nazwa, Towar, IloscValue, IloscSymbol, p.Opis, p.IloscMagazynuValue, p.IloscMagazynuSymbol, p.SumaNetto, p.SumaVat, p.SumaBrutto, p.CenaValue, p.Rabat, d.Data as Data, d.DostawaTermin as DostawaTermin, d.TerminRozliczenia, CASE WHEN rozl.Rozliczenie IN (2, 3, 5) OR p.StatusPozycji = 1 OR p.IloscMagazynuValue - IFNULL(rozl.iloscRozl, 0) < 0 THEN 0 ELSE p.IloscMagazynuValue - IFNULL(rozl.iloscRozl, 0) END as Pozostalo FROM PozycjeDokHan AS p INNER JOIN DokHandlowe AS d ON p.Dokument = d.Id and d.Kategoria=303 LEFT JOIN (SELECT r.Rozliczenie, pr.NadrzednyDok, pr.NadrzednaIdent, SUM(pr.IloscMagazynuValue) iloscRozl FROM RelacjeHandlowe as r JOIN PozRelHandlowej as pr on pr.Relacja = r.ID GROUP BY r.Rozliczenie, pr.NadrzednyDok, pr.NadrzednaIdent) as rozl On rozl.NadrzednyDok = p.Dokument AND rozl.NadrzednaIdent = p.Ident) as PozycjeDokHan {1} ORDER BY NumerPelny, Lp {0}", Provider = "MySql" )]
    public class PurchaseOrderLine : DocumentLine<PurchaseOrder, PurchaseOrderLine>
    {
        #region Fields

        private Contractor _contractor;
        private Article _lineArticle;
        private IDocument _document;
        private PurchaseOrderDocument _mainDocument;
        private Item _item;

        #endregion

        #region Properties

        // Bound to the header date the query selects as Data; the MsSql form converts it to
        // datetime first.
        [DbField( "data" )]
        public DateTime Date { get; set; }

        // Delivery term taken from the header, bound to the DostawaTermin column of the query.
        [DbField( "DostawaTermin" )]
        public DateTime Term { get; set; }

        #endregion

        #region ForeignObjects

        public Contractor Contractor
        {
            get
            {
                // Looked up through the header's ContractorId, so the first call also loads
                // MainDocument.
                return _contractor = _contractor ?? GetOrCreate<Contractor>( MainDocument.ContractorId );
            }
        }

        public Article LineArticle
        {
            get
            {
                return _lineArticle = _lineArticle ?? GetOrCreate<Article>( ArticleId );
            }
        }

        public IDocument Document
        {
            get
            {
                return _document = _document ?? GetOrCreate<PurchaseOrderDocument>( DocumentId );
            }
        }

        public decimal VatValue
        {
            get
            {
                return Convert.ToDecimal( MainDocument.VatValue );
            }
        }

        public decimal GrossValue
        {
            get
            {
                return MainDocument.GrossValue;
            }
        }

        public PurchaseOrderDocument MainDocument
        {
            get
            {
                return _mainDocument = _mainDocument ?? GetOrCreate<PurchaseOrderDocument>( DocumentId );
            }
        }

        public Item Item
        {
            get
            {
                // Picks the item whose ArticleId matches this line's ArticleId.
                return _item = _item ?? GetOrCreate( (Item item) => item.ArticleId == ArticleId );
            }
        }

        #endregion

        // Remaining quantity computed by the query as Pozostalo, never below zero.
        [DbField( "Pozostalo" )]
        public double ToDoQty { get; set; }

        public static DbSet<PurchaseOrderLine> Load( Article article )
        {
            // Presetting _lineArticle on each loaded line lets LineArticle return the passed
            // article without another fetch.
            return Where( ( pol ) => pol.ArticleId == article.Id ).OnLoad( pol =>
                {
                    pol._lineArticle = article;

                } ).Load();
        }
    }
}
