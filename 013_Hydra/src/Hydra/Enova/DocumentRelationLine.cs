using Worm;

namespace Hydra.Enova {
	/// <summary>A parent document line settled by a relation (table PozRelHandlowej).</summary>
	[DbTable("PozRelHandlowej", Schema = "")]
	public class DocumentRelationLine : DbObject<DocumentRelationLine> {
		[DbField("Relacja", FieldFlags.Indexed)]
		public int RelationId { get; set; }

		[DbField("NadrzednyDok")]
		public int ParentDocId { get; set; }

		[DbField("NadrzednaIdent")]
		public int ParentLineNr { get; set; }

		[DbField("IloscMagazynuValue", 18, 4)]
		public double Quantity { get; set; }
	}
}
