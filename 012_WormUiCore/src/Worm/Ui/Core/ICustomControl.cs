namespace Worm.Ui.Core {
	/// <summary>A control a view creates from a UiCustomControl (by assembly and type name).</summary>
	public interface ICustomControl {
		event UiCustomControlEventArgs Refresh;
		string Caption { get; }
		bool IsReadOnly { get; set; }
		/// <summary>Hands the control the view's object (or selected rows) and its template element.</summary>
		void Connect(object obj, UiCustomControl uiCustomControl);
	}
}
