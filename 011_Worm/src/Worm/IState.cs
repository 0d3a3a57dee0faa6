namespace Worm {
	/// <summary>An object with an active/inactive state.</summary>
	public interface IState {
		ObjectState State { get; set; }
	}
}
