// Stand-in for DevExpress Data.Summary (commercial, not served): only the members this project uses.
namespace DevExpress.Data.Summary
{
	public interface ISummaryItem
	{
		string FieldName { get; }
		SummaryItemType SummaryType { get; }
		string DisplayFormat { get; set; }
	}
}
