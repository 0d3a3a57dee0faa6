/*
 * Caches one row's Features records by name, loaded on construction. The indexer adds an unsaved
 * record for a name that the table's FeatureDefs define. Save writes every cached record under the
 * row id it is given.
 */
using System.Collections.Generic;
using System.Linq;
using Worm;

namespace Hydra.Enova {
	/// <summary>The features of one row, by name; a name the table does not define gives null.</summary>
	public class NativeFeatureSet {
		private readonly string _table;
		private readonly Dictionary<string, NativeFeature> _features;

		public NativeFeatureSet(string table, int parent) {
			_table = table;
			// A parent id at or below ZeroId, as for an unsaved row, loads nothing.
			_features = parent <= DbObject.ZeroId ? new Dictionary<string, NativeFeature>()
				: DbObject<NativeFeature>.Where(f => f.ParentType == table && f.Parent == parent).Load().ToDictionary(f => f.Name);
		}

		public NativeFeature this[string name] {
			get {
				if (_features.TryGetValue(name, out NativeFeature feature))
					return feature;
				if (DbObject<NativeFeatureDef>.Get(d => d.TableName == _table && d.Name == name) == null)
					return null;
				return _features[name] = new NativeFeature { ParentType = _table, Name = name };
			}
		}

		internal Result Save(int parent) {
			var result = new Result();
			foreach (NativeFeature feature in _features.Values) {
				// The parent is set here because records the indexer added still hold no parent
				// id.
				feature.Parent = parent;
				result.Append(feature.Save());
			}
			return result;
		}
	}
}
