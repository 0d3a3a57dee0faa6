using Hydra.Core;
using Worm;

namespace Hydra.Forte
{
    /// <summary>A numbering series of a document definition (table SerieDokumentow).</summary>
    [DbTable("SerieDokumentow", Schema = "")]
    public class DocumentSeriesDef : DbObject<DocumentSeriesDef>, IDocumentSeriesDef
    {
        [DbField("Kod", 50)]
        public string Shortcut { get; set; }

        [DbField("Definicja", FieldFlags.Indexed)]
        public int DocumentDefId { get; set; }
    }
}
