// Stand-in for DevExpress XtraRichEdit (commercial, not served): only the members this project uses.
namespace DevExpress.XtraRichEdit
{
	public enum RichEditViewType { PrintLayout, Draft, Simple }
}
