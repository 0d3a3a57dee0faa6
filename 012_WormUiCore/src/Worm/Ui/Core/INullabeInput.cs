namespace Worm.Ui.Core {
	/// <summary>A control that may leave its value empty.</summary>
	public interface INullabeInput {
		string Binding { get; set; }
		bool AllowNullInput { get; set; }
	}
}
