namespace Worm {
	/// <summary>Select: a provider's own SELECT for the type; Manual: a query over system tables.</summary>
	public enum QueryType {
		Select,
		Manual
	}
}
