namespace Worm.Ui.Core {
	/// <summary>A printed report; LayoutData holds its designed layout.</summary>
	public abstract class UiBasePrintReport : UiAnalysisReport {
		public string LayoutData { get; set; }
	}
}
