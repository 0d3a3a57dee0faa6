using Worm;

namespace Hydra.Core {
	/// <summary>An amount in a currency (the home currency when none is given).</summary>
	public class CurrencyValue {
		public CurrencyValue(decimal amount, string symbol = null) {
			Amount = amount;
			Symbol = symbol ?? Currency.DefaultName;
		}

		public CurrencyValue(double amount) : this((decimal)amount) { }

		public decimal Amount { get; }
		public string Symbol { get; }
	}
}
