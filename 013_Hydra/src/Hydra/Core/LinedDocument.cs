using System;
using System.Collections.Generic;
using System.Linq;
using Hydra.Enova;
using Worm;

namespace Hydra.Core {
	/// <summary>
	/// A trade document with its lines (tables DokHandlowe and PozycjeDokHan). Saving numbers a new
	/// document by its definition, saves the lines and the relations to the parent documents; Data
	/// of the result is the document's id.
	/// </summary>
	[DbTable("DokHandlowe", Schema = "")]
	public abstract class LinedDocument<TDoc, TLine> : DbObject<TDoc>, IDocument, IEnovaObject
		where TDoc : LinedDocument<TDoc, TLine>, new() where TLine : DocumentLine<TDoc, TLine>, new() {
		private const int Buffered = 0, Approved = 1;
		private DbSet<TLine> _lines;
		private Contractor _contractor;
		private Store _store, _storeTo;
		private DocumentDef _documentDef;

		[DbField("NumerPelny", 50)]
		public string Shortcut { get; set; }

		[DbField("Numer")]
		public int Number { get; set; }

		/// <summary>The kind of document (e.g. 302 sales order, 303 purchase order); the definition's when not set.</summary>
		[DbField("Kategoria")]
		public int Category { get; set; }

		[DbField("Definicja")]
		public int DocumentDefId { get; set; }

		[DbField("Stan")]
		private int _state;

		[DbField("Data")]
		public DateTime Date { get; set; }

		[DbField("DataOperacji")]
		public DateTime OperationDate { get; set; }

		[DbField("DostawaTermin")]
		private DateTime _deliveryDate;

		[DbField("TerminRozliczenia")]
		private DateTime _settlementDate;

		[DbField("Kontrahent")]
		public int ContractorId { get; set; }

		[DbField("Odbiorca", FieldFlags.Nullable)]
		public int? ConsigneeId { get; set; }

		[DbField("Magazyn")]
		public int StoreId { get; set; }

		[DbField("MagazynDo", FieldFlags.Nullable)]
		public int? StoreToId { get; set; }

		[DbField("Opis", 1000, FieldFlags.Nullable)]
		public string Description { get; set; }

		[DbField("SumaNetto", 18, 2)]
		public decimal NetValue { get; set; }

		[DbField("SumaVat", 18, 2)]
		public decimal VatValue { get; set; }

		[DbField("SumaBrutto", 18, 2)]
		public decimal GrossValue { get; set; }

		/// <summary>Whether the running save approves the document (new, or from the buffer).</summary>
		protected bool IsApproving { get; private set; }

		public DbSet<TLine> Lines => _lines ?? (_lines = IsNew ? new DbSet<TLine>() : DbObject<TLine>.Where(l => l.DocumentId == Id).OrderBy(l => l.OrdinalNo).Load());

		/// <summary>Relations to parent documents, saved with this (child) document.</summary>
		public List<DocumentRelation> ChildRelations { get; } = new List<DocumentRelation>();

		public IDocumentDef DocumentDef {
			get => _documentDef ?? (_documentDef = DbObject<DocumentDef>.Get(DocumentDefId));
			set {
				_documentDef = (DocumentDef)value;
				DocumentDefId = _documentDef?.Id ?? ZeroId;
			}
		}

		public Contractor Contractor {
			get => _contractor ?? (_contractor = DbObject<Contractor>.Get(ContractorId));
			set {
				_contractor = value;
				ContractorId = value?.Id ?? ZeroId;
			}
		}

		public Store Store {
			get => _store ?? (_store = DbObject<Store>.Get(StoreId));
			set {
				_store = value;
				StoreId = value?.Id ?? ZeroId;
			}
		}

		public Store StoreTo {
			get => _storeTo ?? (_storeTo = DbObject<Store>.Get(StoreToId));
			set {
				_storeTo = value;
				StoreToId = value?.Id;
			}
		}

		/// <summary>Sums the lines into the document's values (fromLines), and the gross value.</summary>
		public void RecalcValues(bool fromLines) {
			if (fromLines) {
				NetValue = Lines.Sum(l => l.NetValue);
				VatValue = Lines.Sum(l => l.VatValue);
			}
			GrossValue = NetValue + VatValue;
		}

		public override Result Save() => Save(Approved);

		/// <summary>Saves the document to the buffer (not approved).</summary>
		public Result SaveToBuffer() => Save(Buffered);

		private Result Save(int state) {
			IsApproving = state == Approved && (IsNew || _state == Buffered);
			_state = state;
			Result result = base.Save();
			if (result.Succeed)
				result.Data = Id;
			return result;
		}

		protected override void OnBeforeSave(Result result) {
			base.OnBeforeSave(result);
			var def = (DocumentDef)DocumentDef;
			if (def == null) {
				result.AddError("Brak definicji dokumentu " + GetType().Name);
				return;
			}
			if (Category == 0)
				Category = def.Type;
			if (IsNew && string.IsNullOrEmpty(Shortcut)) {
				Number = def.GetNextNumber(Date);
				Shortcut = def.Shortcut + "/" + Number + "/" + Date.Year;
			}
		}

		protected override void OnAfterSave(Result result) {
			base.OnAfterSave(result);
			int ordinal = 0;
			foreach (TLine line in Lines) {
				line.DocumentId = Id;
				line.OrdinalNo = line.LineNr = ++ordinal;
				result.Append(line.Save());
			}
			foreach (DocumentRelation relation in ChildRelations) {
				relation.ChildId = Id;
				result.Append(relation.Save());
			}
		}

		public override void Clear() {
			base.Clear();
			_lines = null;
			_contractor = null;
			_store = _storeTo = null;
			_documentDef = null;
		}

		public override string ToString() => Shortcut;
	}
}
