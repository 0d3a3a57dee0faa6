namespace Worm.Ui.Core {
	/// <summary>Where a Uit container is read from.</summary>
	public enum UitType {
		Database,
		Resources,
		File,
		DataBase = Database,
		Resource = Resources,
		Assembly = Resources
	}
}
