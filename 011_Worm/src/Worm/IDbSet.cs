using System.Collections;

namespace Worm {
	/// <summary>A loaded list of objects of one type (DbSet&lt;T&gt;).</summary>
	public interface IDbSet : IList {
		void Reload();
		bool? IsMatch(object obj);
	}
}
