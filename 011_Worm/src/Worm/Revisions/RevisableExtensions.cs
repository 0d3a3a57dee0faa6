using System.Collections.Generic;
using System.Linq;

namespace Worm.Revisions {
	public static class RevisableExtensions {
		/// <summary>The mapped fields a revision keeps: all but the identity and the object's NonRevisableFields.</summary>
		public static List<FieldDef> GetRevisableFields(this IDbObject dbObject) {
			var skip = (dbObject.GetType().GetProperty("NonRevisableFields")?.GetValue(dbObject) as IEnumerable<FieldDef>)?.Where(f => f != null).Select(f => f.Name).ToList();
			return dbObject.GetAdapter().Fields.Where(f => !f.IsIdentity && (skip == null || !skip.Contains(f.Name))).ToList();
		}
	}
}
