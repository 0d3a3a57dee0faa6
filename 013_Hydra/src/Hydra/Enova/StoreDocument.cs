using Hydra.Core;
using Worm;

namespace Hydra.Enova {
	/// <summary>
	/// A store document. Approving it moves the stock: every line adds its quantity, in the
	/// definition's direction, to its lot in the store (and the other way in StoreTo).
	/// </summary>
	public class StoreDocument : LinedDocument<StoreDocument, StoreDocumentLine> {
		protected override void OnAfterSave(Result result) {
			base.OnAfterSave(result);
			if (!IsApproving || result.Fail)
				return;
			int direction = ((DocumentDef)DocumentDef).Direction;
			foreach (StoreDocumentLine line in Lines) {
				if (direction == 0)
					continue;
				LotGroup lot = Move(line, StoreId, direction, result);
				line.LotGroup = lot;
				if (direction > 0)
					line.LotId = line.Id;
				if (StoreToId.HasValue)
					Move(line, StoreToId.Value, -direction, result);
				result.Append(line.SaveWithoutValidate());
			}
		}

		private LotGroup Move(StoreDocumentLine line, int storeId, int direction, Result result) {
			string code = line.LotGroup?.Shortcut ?? Shortcut;
			int articleId = line.ArticleId;
			LotGroup lot = DbObject<LotGroup>.Get(l => l.Shortcut == code && l.ArticleId == articleId && l.StoreId == storeId)
						   ?? new LotGroup { Shortcut = code, ArticleId = articleId, StoreId = storeId, Date = Date };
			lot.Quantity += direction * line.Quantity;
			result.Append(lot.Save());
			return lot;
		}
	}
}
