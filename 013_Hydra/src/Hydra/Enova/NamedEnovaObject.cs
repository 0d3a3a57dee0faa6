using Worm;

namespace Hydra.Enova {
	/// <summary>An Enova object known by its code (Kod) and name.</summary>
	public abstract class NamedEnovaObject<T> : DbObject<T>, INamedObject, IEnovaObject where T : NamedEnovaObject<T>, new() {
		[DbField("Kod", 50, FieldFlags.Indexed)]
		public string Shortcut { get; set; }

		[DbField("Nazwa", 255, FieldFlags.Nullable)]
		public string Name { get; set; }

		/// <summary>The object with the code, or null.</summary>
		public static T Get(string shortcut) => shortcut == null ? null : Get(o => o.Shortcut == shortcut);

		/// <summary>The object with the code; one is created and saved when there is none.</summary>
		public static T GetOrCreate(string shortcut) {
			T obj = Get(shortcut);
			if (obj != null || string.IsNullOrEmpty(shortcut))
				return obj ?? new T();
			obj = new T { Shortcut = shortcut, Name = shortcut };
			Result result = obj.Save();
			if (result.Fail)
				throw new WormException(result.ToString());
			return obj;
		}

		public override string ToString() => Shortcut;
	}
}
