using System.Collections.Generic;
using Hydra.Core;
using Worm;

namespace Hydra.Enova {
	/// <summary>A relation of a parent trade document to a child one, with the related parent lines (table RelacjeHandlowe).</summary>
	[DbTable("RelacjeHandlowe", Schema = "")]
	public class DocumentRelation : DbObject<DocumentRelation> {
		[DbField("Definicja")]
		public int RelationDefId { get; set; }

		[DbField("Nadrzedny", FieldFlags.Indexed)]
		public int ParentId { get; set; }

		[DbField("Podrzedny", FieldFlags.Indexed)]
		public int ChildId { get; set; }

		[DbField("Rozliczenie")]
		private int _settlement;

		public List<DocumentRelationLine> Lines { get; } = new List<DocumentRelationLine>();

		public static DocumentRelation Create(RelationDef def, IDocument parent, IDocument child) {
			return new DocumentRelation { RelationDefId = def?.Id ?? ZeroId, ParentId = parent?.Id ?? ZeroId, ChildId = child?.Id ?? ZeroId };
		}

		/// <summary>Relates the parent's line (by its line number) with its whole store quantity.</summary>
		public void AddLine(int lineNr) {
			int parentId = ParentId;
			StoreDocumentLine parentLine = DbObject<StoreDocumentLine>.Get(l => l.DocumentId == parentId && l.LineNr == lineNr);
			Lines.Add(new DocumentRelationLine { ParentDocId = ParentId, ParentLineNr = lineNr, Quantity = parentLine?.Quantity ?? 0 });
		}

		protected override void OnAfterSave(Result result) {
			base.OnAfterSave(result);
			foreach (DocumentRelationLine line in Lines) {
				line.RelationId = Id;
				result.Append(line.Save());
			}
		}
	}
}
