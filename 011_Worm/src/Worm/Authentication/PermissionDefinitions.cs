using System.Collections.Generic;

namespace Worm.Authentication {
	/// <summary>Permission id to its name.</summary>
	public class PermissionDefinitions : Dictionary<int, string> {
		/// <summary>Adds the entries; an id already defined takes the new name.</summary>
		public void AddRange(IEnumerable<KeyValuePair<int, string>> definitions) {
			foreach (KeyValuePair<int, string> d in definitions)
				this[d.Key] = d.Value;
		}
	}
}
