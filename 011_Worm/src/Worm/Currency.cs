namespace Worm {
	/// <summary>Money settings: the name of the home currency amounts are in when none is given.</summary>
	public static class Currency {
		public static string DefaultName { get; set; } = "PLN";
	}
}
