using System;

namespace Hydra.Core {
	/// <summary>A lot (delivery) of an article in a store.</summary>
	public interface ILot {
		int Id { get; }
		string Shortcut { get; }
		int ArticleId { get; }
		IArticle Article { get; }
		int StoreId { get; }
		double Quantity { get; }
		double Available { get; }
		DateTime Date { get; }
	}
}
