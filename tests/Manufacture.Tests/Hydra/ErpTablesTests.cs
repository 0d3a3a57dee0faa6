/*
 * Tests the ERP tables on a test database. The constructor creates each mapped table under the
 * schema "Hydra" on a fresh provider, after Keep has recorded the adapter's provider and schema,
 * and then saves a store, a unit and an article. Dispose restores every recorded adapter so later
 * tests use the program's provider again. The tests save store, purchase-order and relation
 * documents through the Def and Document helpers and check numbering, stock, unit conversion,
 * relations and native features.
 */
using System;
using System.Linq;
using Hydra.Core;
using Hydra.Enova;
using Manufacture.Tests.Worm;
using Worm;
using Worm.Provider;
using Xunit;

namespace Manufacture.Tests.Hydra
{
    /// <summary>The ERP tables Hydra maps, created by Worm on the test MariaDB under the schema "Hydra".</summary>
    [Collection("ERP tables")]
    public class ErpTablesTests : IDisposable
    {
        // The adapters pointed at the test database, with the provider (null: the program's, Factory.Provider) and schema they had.
        private readonly System.Collections.Generic.List<(TableAdapter, DbProvider, string)> _adapters = new System.Collections.Generic.List<(TableAdapter, DbProvider, string)>();
        /// <summary>
        /// These are the store and article every document below uses; the article's stock is read
        /// per store or overall.
        /// </summary>
        private readonly Store _store;
        private readonly Article _article;

        public ErpTablesTests()
        {
            // The provider is shared by all tables of this instance.
            MySqlProvider provider = TestDatabase.CreateProvider();
            Create<Company>(provider);
            Create<Store>(provider);
            Create<Contractor>(provider);
            Create<UnitOfMeasure>(provider);
            Create<Article>(provider);
            Create<ArticleUnit>(provider);
            Create<DocumentDef>(provider);
            Create<PurchaseOrderDocument>(provider);
            Create<PurchaseOrderDocumentLine>(provider);
            Create<StoreDocument>(provider);
            Create<StoreDocumentLine>(provider);
            Create<LotGroup>(provider);
            Create<DocumentRelation>(provider);
            Create<DocumentRelationLine>(provider);
            Create<NativeFeature>(provider);
            Create<NativeFeatureDef>(provider);
            // This shortcut stands for the main store, as in the templates' install.
            _store = new Store { Shortcut = "MAG", Name = "Magazyn główny" };
            Assert.True(_store.Save().Succeed);
            var unit = new UnitOfMeasure { Shortcut = "kg" };
            unit.Save();
            _article = new Article { Shortcut = "MAKA", Name = "Mąka", UnitOfMeasure = unit, MinStockQuantity = 5 };
            Assert.True(_article.Save().Succeed);
        }

        public void Dispose()
        {
            foreach (var (adapter, provider, schema) in _adapters)
                (adapter.Provider, adapter.TableSchema) = (provider, schema);
        }

        /// <summary>
        /// The adapter is recorded before it is repointed. A provider equal to Factory.Provider is
        /// stored as null so Dispose hands the adapter back to the program's current provider.
        /// </summary>
        private TableAdapter Keep<T>() where T : DbObject<T>, new()
        {
            var adapter = DbObject<T>.Adapter;
            _adapters.Add((adapter, adapter.Provider == Factory.Provider ? null : adapter.Provider, adapter.TableSchema));
            return adapter;
        }

        private void Create<T>(MySqlProvider provider) where T : DbObject<T>, new()
        {
            Keep<T>();
            // Fresh returns the adapter set to this provider and schema, and CreateTable must
            // succeed for every test to start from these tables.
            Assert.True(TestDatabase.Fresh<T>("Hydra", provider).CreateTable().Succeed);
        }

        /// <summary>
        /// Direction 1 is used for receipts and −1 for issues in the tests below, and numeration is
        /// yearly unless given.
        /// </summary>
        private static DocumentDef Def(string shortcut, int direction, DocumentNumeration numeration = DocumentNumeration.Yearly)
        {
            var def = new DocumentDef { Shortcut = shortcut, Direction = direction, Numeration = numeration };
            Assert.True(def.Save().Succeed);
            return def;
        }

        private StoreDocument Document(DocumentDef def, double quantity, string lot, DateTime date)
        {
            var document = new StoreDocument { DocumentDef = def, Store = _store, Date = date };
            // The net value is twice the quantity, so 10 gives 20, and the lot is given by
            // shortcut only.
            document.Lines.Add(new StoreDocumentLine { Article = _article, Quantity = quantity, NetValue = (decimal)quantity * 2, LotGroup = new LotGroup { Shortcut = lot } });
            // The header's values are recalculated from the line, which gives the NetValue checked
            // later.
            document.RecalcValues(true);
            return document;
        }

        [Fact]
        public void DocumentDefGetOrCreate_SavesANewDefinitionOnce()
        {
            // The first call saves the definition, so it comes back not new.
            DocumentDef created = NamedEnovaObject<DocumentDef>.GetOrCreate("RW");

            Assert.False(created.IsNew);
            // A second call finds the same row instead of adding one.
            Assert.Equal(created.Id, DocumentDef.GetOrCreate("RW").Id);
            Assert.Equal(1, DbObject<DocumentDef>.Where(d => d.Shortcut == "RW").Count());
        }

        [Fact]
        public void ApprovedStoreDocuments_AreNumberedAndMoveTheStock()
        {
            DocumentDef input = Def("PW", 1), output = Def("RW", -1);
            var date = new DateTime(2026, 3, 17);

            // There are two receipts of 10 and 4 and one issue of 3, all on the same date, so they
            // share the yearly counter.
            StoreDocument first = Document(input, 10, "L1", date);
            Result saved = first.Save();
            Result second = Document(input, 4, "L1", date).Save();
            Result issue = Document(output, 3, "L1", date).Save();

            Assert.True(saved.Succeed && second.Succeed && issue.Succeed, saved + "" + second + issue);
            StoreDocument read = DbObject<StoreDocument>.Get((int)saved.Data);
            // The number counts documents of this definition within the date's year, and the 10 ×
            // 2 = 20 net value comes from Document.
            Assert.Equal("PW/1/2026", read.Shortcut);
            Assert.Equal(20m, read.NetValue);
            Assert.Equal(10, read.Lines.Single().Quantity);
            Assert.Equal("PW/2/2026", DbObject<StoreDocument>.Get((int)second.Data).Shortcut);
            // Available stock is 10 + 4 − 3 = 11.
            Assert.Equal(11, _article.GetStock(_store).Available);
            // The line's lot can be read back by its LotId.
            Assert.Equal("L1", DbObject<StoreDocumentLine>.Get(read.Lines.Single().LotId).LotGroup.Shortcut);
        }

        [Fact]
        public void BufferedDocument_MovesNoStockUntilApproved()
        {
            StoreDocument document = Document(Def("PW", 1), 7, "L2", DateTime.Today);

            // A buffered document is stored but moves no stock.
            Assert.True(document.SaveToBuffer().Succeed);
            Assert.Equal(0, _article.GetStock().Available);
            Assert.True(document.Save().Succeed);
            // Saving the approved document again still leaves 7, so stock is not moved twice.
            Assert.True(document.Save().Succeed);
            Assert.Equal(7, _article.GetStock().Available);
        }

        [Fact]
        public void PurchaseOrder_IsReadBackInItsCategoryWhateverItsDefinition()
        {
            DocumentDef forteOrderDef = Def("ZW", 0);
            // The type is changed on the definition object after it was saved.
            forteOrderDef.Type = 5;
            var order = new PurchaseOrderDocument { DocumentDef = forteOrderDef, Store = _store, Date = DateTime.Today };
            order.Lines.Add(new PurchaseOrderDocumentLine { Article = _article, Quantity = 2, Price = new CurrencyValue(1.5), NetValue = 3 });

            Result result = order.Save();

            PurchaseOrderDocument read = DbObject<PurchaseOrderDocument>.Get((int)result.Data);
            // The price amount and the unit shortcut, taken from the article's unit, survive the
            // save.
            Assert.Equal(1.5m, read.Lines.Single().Price.Amount);
            Assert.Equal("kg", read.Lines.Single().Um);
        }

        [Fact]
        public void DocumentWithoutDefinition_IsNotSaved()
        {
            Result result = Document(null, 1, "X", DateTime.Today).Save();

            // Without a definition the save returns this single message.
            Assert.Equal("Brak definicji dokumentu StoreDocument", Assert.Single(result.Messages).Text);
            // No document row is written.
            Assert.Equal(0, DbObject<StoreDocument>.All().Count());
        }

        [Fact]
        public void MonthlyNumeration_StartsAgainInANewMonth()
        {
            DocumentDef def = Def("MM", 0, DocumentNumeration.Monthly);
            // There are two January documents, the second dated earlier than the first.
            Document(def, 1, "A", new DateTime(2026, 1, 31)).Save();
            Document(def, 1, "A", new DateTime(2026, 1, 5)).Save();

            StoreDocument february = Document(def, 1, "A", new DateTime(2026, 2, 1));
            february.Save();

            // The monthly counter starts again at 1 in February, while the year stays in the
            // shortcut.
            Assert.Equal("MM/1/2026", february.Shortcut);
        }

        [Fact]
        public void CalcQuantity_UsesTheArticlesConversionOfTheUnit()
        {
            var box = new UnitOfMeasure { Shortcut = "op" };
            box.Save();
            // A ratio of 0.5 links the box unit to the article.
            new ArticleUnit { ArticleId = _article.Id, UnitOfMeasureId = box.Id, Ratio = 0.5m }.Save();

            // 12 boxes × 0.5 = 6; the article's own unit keeps 12, and so does a unit with no
            // ArticleUnit row.
            Assert.Equal(6m, _article.CalcQuantity(12, "op"));
            Assert.Equal(12m, _article.CalcQuantity(12, "kg"));
            Assert.Equal(12m, _article.CalcQuantity(12, "szt"));
        }

        [Fact]
        public void ChildRelation_IsSavedWithTheChildDocumentAndTheParentLine()
        {
            StoreDocument parent = Document(Def("ZO", 0), 9, "Z", DateTime.Today);
            parent.Save();
            StoreDocument child = Document(Def("WZ", -1), 9, "Z", DateTime.Today);
            // The relation links the saved parent to the unsaved child.
            var relation = DocumentRelation.Create(new RelationDef(), parent, child);
            // The parent's only line is added by its line number.
            relation.AddLine(parent.Lines.Single().LineNr);
            child.ChildRelations.Add(relation);

            // Saving the child also saves the relation with the child's new Id.
            Assert.True(child.Save().Succeed);
            DocumentRelation read = DbObject<DocumentRelation>.Get(r => r.ChildId == child.Id);
            Assert.Equal(parent.Id, read.ParentId);
            // The relation line takes the parent line's quantity of 9.
            Assert.Equal(9, DbObject<DocumentRelationLine>.Get(l => l.RelationId == read.Id).Quantity);
        }

        [Fact]
        public void NativeFeatures_KeepOnlyTheFeaturesTheTableDefines()
        {
            // Only "Kolor" is defined for the table named here.
            new NativeFeatureDef { TableName = "PozycjeDokHan", Name = "Kolor" }.Save();
            StoreDocument document = Document(Def("PW", 1), 1, "F", DateTime.Today);
            StoreDocumentLine line = document.Lines.Single();

            // An undefined name gives null rather than an empty feature.
            Assert.Null(line.NativeFeatures["Rozmiar"]);
            line.NativeFeatures["Kolor"].Value = "czerwony";
            document.Save();

            // The value set on the defined feature is stored with the line and read back.
            Assert.Equal("czerwony", DbObject<StoreDocumentLine>.Get(line.Id).NativeFeatures["Kolor"].Value);
        }

        [Fact]
        public void ForteArticle_IsTheSameRowAsTheEnovaArticle()
        {
            // The Forte Article adapter is pointed at the same provider and schema as the Article
            // one, and Keep records its old values so Dispose can restore them.
            Keep<global::Hydra.Forte.Article>().Provider = DbObject<Article>.Adapter.Provider;
            DbObject<global::Hydra.Forte.Article>.Adapter.TableSchema = "Hydra";

            // The article is converted to the Forte type and back again.
            var forte = (global::Hydra.Forte.Article)_article;
            Article back = forte;

            Assert.True(DbObject<global::Hydra.Forte.Article>.Adapter.TableExists());
            Assert.Equal("Mąka", forte.Name);
            // The row read through the Forte table is the same one, with the same name and Id.
            Assert.Equal(_article.Id, back.Id);
        }
    }
}
