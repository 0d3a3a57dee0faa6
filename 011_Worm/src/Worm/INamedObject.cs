namespace Worm {
	/// <summary>An object known by its id and shortcut (number, code).</summary>
	public interface INamedObject {
		int Id { get; }
		string Shortcut { get; }
	}
}
