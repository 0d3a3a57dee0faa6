// Stand-in for DevExpress Xpf.Data (commercial, not served): only the members this project uses.
namespace DevExpress.Xpf.Data
{
	public class DataProviderBase
	{
		public DataProviderBase(object owner) { Owner = owner; }
		public object Owner { get; }
	}
}
