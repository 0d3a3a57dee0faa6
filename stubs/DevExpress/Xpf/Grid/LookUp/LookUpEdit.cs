// Stand-in for DevExpress Grid.LookUp (commercial, not served): only the members this project uses.
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Grid.LookUp
{
	public class LookUpEdit : LookUpEditBase
	{
		public bool AllowRecreatePopupContent { get; set; }
		public bool AutoPopulateColumns { get; set; } = true;
		public bool ImmediatePopup { get; set; }
		public bool IncrementalFiltering { get; set; }
		public bool IsPopupAutoWidth { get; set; } = true;
		public ControlTemplate PopupContentTemplate { get; set; }
		public double PopupHeight { get; set; } = double.NaN;
		public double PopupWidth { get; set; } = double.NaN;
	}

	public class LookUpEditSettings : LookUpEditSettingsBase
	{
		/// <summary>
		/// Copies only these settings to the new editor, so PopupMaxHeight and PopupMaxWidth never
		/// reach it. DevExpress settings apply all of their properties to the editor they create.
		/// </summary>
		internal override BaseEdit CreateEditorInstance() => new LookUpEdit { ImmediatePopup = ImmediatePopup, IncrementalFiltering = IncrementalFiltering, AutoPopulateColumns = AutoPopulateColumns, IsPopupAutoWidth = IsPopupAutoWidth, PopupContentTemplate = PopupContentTemplate, AllowNullInput = AllowNullInput, AutoComplete = AutoComplete };

		public bool AllowNullInput { get; set; }
		public bool AutoComplete { get; set; }
		public bool AutoPopulateColumns { get; set; } = true;
		public bool ImmediatePopup { get; set; }
		public bool IncrementalFiltering { get; set; }
		public bool IsPopupAutoWidth { get; set; } = true;
		public ControlTemplate PopupContentTemplate { get; set; }
		public double PopupMaxHeight { get; set; } = double.PositiveInfinity;
		public double PopupMaxWidth { get; set; } = double.PositiveInfinity;
	}
}
