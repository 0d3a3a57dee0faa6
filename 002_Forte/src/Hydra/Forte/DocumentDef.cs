using Hydra.Core;
using Worm;

namespace Hydra.Forte
{
    /// <summary>A document definition of the Forte company (table DefDokHandlowych); Type 5 is an order to a supplier.</summary>
    [DbTable("DefDokHandlowych", Schema = "")]
    public class DocumentDef : DbObject<DocumentDef>, IDocumentDef
    {
        private DbSet<DocumentSeriesDef> _series;

        [DbField("Kod", 50)]
        public string Shortcut { get; set; }

        [DbField("Nazwa", 255, FieldFlags.Nullable)]
        public string Name { get; set; }

        [DbField("Kategoria")]
        public int Type { get; set; }

        public DbSet<DocumentSeriesDef> Series => _series ?? (_series = IsNew ? new DbSet<DocumentSeriesDef>() : DbObject<DocumentSeriesDef>.Where(s => s.DocumentDefId == Id).Load());

        /// <summary>The definition with the code; one is created and saved when there is none.</summary>
        public static DocumentDef GetOrCreate(string shortcut)
        {
            var def = Get(d => d.Shortcut == shortcut);
            if (def != null || string.IsNullOrEmpty(shortcut))
                return def;
            def = new DocumentDef { Shortcut = shortcut, Name = shortcut };
            var result = def.Save();
            if (result.Fail)
                throw new WormException(result);
            return def;
        }

        public override string ToString() => Shortcut;
    }
}
