/*
 * Twelve value kinds; None, the first, is the default (zero).
 */
namespace Worm.Ui.Core {
	public enum ValuesType {
		None,
		Constants,
		Dictionary,
		MultiDictionary,
		DataTable,
		DbObject,
		Object,
		Enum,
		Query,
		CheckBoxList,
		SelectedValue,
		FullDataSource
	}
}
