using System.Collections.Generic;
using System.Linq;

namespace Hydra.Enova {
	/// <summary>The stock of an article summed over its lots.</summary>
	public class ArticleStock {
		public ArticleStock(IEnumerable<LotGroup> lots) {
			Available = lots.Sum(l => l.Quantity);
		}

		public double Available { get; }
	}
}
