namespace Worm {
	public static class IdExtensions {
		/// <summary>The object of the id (a new one when the id is null or not found).</summary>
		public static T GetOrCreate<T>(this int? id) where T : DbObject<T>, new() => DbObject<T>.GetOrCreate(id);

		public static T GetOrCreate<T>(this int id) where T : DbObject<T>, new() => DbObject<T>.GetOrCreate(id);
	}
}
