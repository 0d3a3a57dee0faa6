using System.Collections.Generic;
using System.Linq;

namespace Worm {
	/// <summary>A loaded list of objects.</summary>
	public class DbSet<T> : List<T>, IDbSet {
		public DbSet() { }

		public DbSet(IEnumerable<T> items) : base(items) { }

		/// <summary>The items, sorted by the comparer when one is given.</summary>
		public DbSet(IEnumerable<T> items, IComparer<T> comparer) : base(items) {
			if (comparer != null)
				Sort(comparer);
		}

		/// <summary>Saves every object of the list; the results are joined.</summary>
		public Result Save() {
			var result = new Result();
			foreach (IDbObject obj in this.OfType<IDbObject>().ToList())
				result.Append(obj.Save());
			return result;
		}

		/// <summary>Deletes every object of the list; the results are joined.</summary>
		public Result Delete() {
			var result = new Result();
			foreach (IDbObject obj in this.OfType<IDbObject>().ToList())
				result.Append(obj.Delete());
			return result;
		}
	}
}
