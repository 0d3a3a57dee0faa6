using System;
using Hydra.Core;
using Worm;

namespace Hydra.Enova {
	/// <summary>
	/// A trade document definition (table DefDokHandlowych): its category (Type), store direction
	/// (+1 input, -1 output) and the period its numbers run in.
	/// </summary>
	[DbTable("DefDokHandlowych", Schema = "")]
	public class DocumentDef : NamedEnovaObject<DocumentDef>, IDocumentDef {
		[DbField("Kategoria")]
		public int Type { get; set; }

		[DbField("KierunekMagazynu")]
		public int Direction { get; set; }

		[DbField("Numeracja")]
		public DocumentNumeration Numeration { get; set; }

		/// <summary>The next number of this definition's documents in the period of the date.</summary>
		public int GetNextNumber(DateTime date) {
			DateTime start = DateTime.MinValue, end = DateTime.MaxValue;
			switch (Numeration) {
				case DocumentNumeration.Yearly:
					start = new DateTime(date.Year, 1, 1);
					end = start.AddYears(1);
					break;
				case DocumentNumeration.Monthly:
					start = new DateTime(date.Year, date.Month, 1);
					end = start.AddMonths(1);
					break;
				case DocumentNumeration.Daily:
					start = date.Date;
					end = start.AddDays(1);
					break;
			}
			int defId = Id;
			var docs = DbObject<StoreDocument>.Where(d => d.DocumentDefId == defId);
			if (Numeration != DocumentNumeration.Table)
				docs = docs.And().Where(d => d.Date >= start && d.Date < end);
			return docs.GetScalar<int>("MAX(Numer)") + 1;
		}
	}
}
